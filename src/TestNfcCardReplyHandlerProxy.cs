using System;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;


namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Proxy for ITestNfcCardReplyHandler.

  /// </summary>
  class TestNfcCardReplyHandlerProxy : ITestNfcCardReplyHandler, IProxy 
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
    internal TestNfcCardReplyHandlerProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
    {
      StubId = stubId;
      mConnectionHandler = connectionHandler;
      mBrokers = brokers;
      mModuleId = mConnectionHandler.GetModuleId("cosi");
    }
    
    /// <summary>
    /// The finalizer sends the release if the owner never called ReleaseReferences, so the remote
    /// stub does not keep its instance forever.
    /// </summary>
    ~TestNfcCardReplyHandlerProxy()
    { 
      // Exceptions from a finalizer would end the process, so any failure here, such as a closed
      // pipe, is dropped.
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
      // Set before sending so a second call from the finalizer does not release the same
      // references twice.
      mDisposed = true;

      // When the connection is gone there is no one to tell, but the proxy is still removed from
      // the local table.
      if (mConnectionHandler.IsConnected) 
      {
          //Release of this proxy, ignore all thrown errors.. they are of no intrest (exceptions are trown when closing pipe server)
          ByteStream toSend = mConnectionHandler.Allocate(1 /*Module*/ + 4 /*FuncId*/ + 4 /*StubId*/ + 4 /*ReferenceCount*/ );

          // The stub id goes first so the receiver can route the message before it reads the
          // module byte and function id.
          IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
          ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
          // The whole accumulated count is sent in one message, so the stub drops every reference
          // this proxy took, not just one.
          IntMarshaller.Encode(toSend.Writer, (int) FunctionID.TESTNFCCARDREPLYHANDLER__REMOVE_REF, mConnectionHandler);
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
      // Several threads may receive the same proxy at once; the lock keeps increments from being
      // lost.
      lock(this)
      {
        mReferenceCount++;
      }
    }

    /// <see cref="ITestNfcCardReplyHandler.Done"/>

    public void  Done(List<NfcCardTestResult> result)
    {
      // Example: with a list taking 20 bytes the buffer is 1 + 4 + 4 + 20 = 29 bytes.
      int size =  1 /*Module*/ + 4 /*FuncId*/ + 4 /*StubId*/
                    + NfcCardTestResultListMarshaller.SizeOf(result);
      ByteStream toSend = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int) FunctionID.TESTNFCCARDREPLYHANDLER_DONE, mConnectionHandler);
      NfcCardTestResultListMarshaller.Encode(toSend.Writer, result, mConnectionHandler, mBrokers);
      // The call is synchronous; an empty reply is awaited and freed even though it carries
      // nothing.
      ByteStream reply = mConnectionHandler.Send(toSend, true);
      mConnectionHandler.Free(reply);
      // Keeps the proxy alive until the reply arrives, so the finalizer cannot release the remote
      // stub in the middle of this call.
      GC.KeepAlive(this);
    }
  }
}  /* cosi */ 
