using System;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;


namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Proxy for ICheckPinCodeReplyHandler.

  /// </summary>
  class CheckPinCodeReplyHandlerProxy : ICheckPinCodeReplyHandler, IProxy 
  {
    /// <summary>
    /// Indicates if this instance has been disposed.

    /// </summary>
    private bool mDisposed = false;
    /// <summary>
    /// ConnectionHandler this stub proxy uses

    /// </summary>    
    private ConnectionHandler mConnectionHandler;
     /// <summary>
    /// The singleton instances for all interfaces

    private readonly IInterfaceBrokers mBrokers;
    /// <summary>
    /// The module id corresponding to this modules name

    /// </summary>
    private byte mModuleId;
    /// <summary>
    /// Id of this stub

    /// </summary>
    public int StubId { get; private set; }

    /// <summary>
    /// Reference count of this proxy

    /// </summary>
    private int mReferenceCount = 1;

    /// <summary>
    /// The proxy starts with one reference, matching the one the stub holds for it when it is first
    /// handed across.
    /// </summary>
    internal CheckPinCodeReplyHandlerProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
    {
      StubId = stubId;
      mConnectionHandler = connectionHandler;
      mBrokers = brokers;
      mModuleId = mConnectionHandler.GetModuleId("cosi");
    }
    
    /// <summary>
    /// Releases remote references if ReleaseReferences was never called, so the stub on the other
    /// side does not leak.
    /// </summary>
    ~CheckPinCodeReplyHandlerProxy()
    { 
      // Exceptions from a finalizer would end the process, so failures such as a closed pipe are
      // ignored.
      try
      {
        if (!mDisposed)
        {
          ReleaseReferences();
        }
      }
      catch (Exception)
      {
        /* Ignore this */ 
        return;
      }
    }

    /// <see cref="IProxy.ReleaseReferences"/>
    public void ReleaseReferences()
    {
      // Set first so the finalizer does not send a second release.
      mDisposed = true;

      // When the connection is down the message is skipped, but the local proxy entry is still
      // removed.
      if (mConnectionHandler.IsConnected) 
      {
          //Release of this proxy, ignore all thrown errors.. they are of no intrest (exceptions are trown when closing pipe server)
          ByteStream toSend = mConnectionHandler.Allocate(1 /*Module*/ + 4 /*FuncId*/ + 4 /*StubId*/ + 4 /*ReferenceCount*/ );

          // Order matters: stub id, then module byte, function id and count, as the stub reads
          // them.
          IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
          ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
          IntMarshaller.Encode(toSend.Writer, (int) FunctionID.CHECKPINCODEREPLYHANDLER__REMOVE_REF, mConnectionHandler);
          //Write remove ref parameters here
          IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);

  
          try
          {
            ByteStream reply = mConnectionHandler.Send(toSend, true);
            mConnectionHandler.Free(reply);
          }
          catch (Exception)
          {
            /* Ignore this */
          }
      }
      mConnectionHandler.RemoveProxy(StubId);
    }
    /// <see cref="IProxy.IncreaseReferenceCount"/>

    public void IncreaseReferenceCount()
    {
      // The lock keeps concurrent increments from being lost before the count is sent.
      lock(this)
      {
        mReferenceCount++;
      }
    }

    /// <see cref="ICheckPinCodeReplyHandler.Done"/>

    public void  Done(CheckPinCodeResult result)
    {
      // Header of 9 bytes plus the size of the result.
      int size =  1 /*Module*/ + 4 /*FuncId*/ + 4 /*StubId*/
                    + CheckPinCodeResultMarshaller.SizeOf(result);
      ByteStream toSend = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int) FunctionID.CHECKPINCODEREPLYHANDLER_DONE, mConnectionHandler);
      CheckPinCodeResultMarshaller.Encode(toSend.Writer, result, mConnectionHandler);
      ByteStream reply = mConnectionHandler.Send(toSend, true);
      mConnectionHandler.Free(reply);
      // Stops the finalizer from releasing the stub while the call is still running.
      GC.KeepAlive(this);
    }
  }
}  /* cosi */ 
