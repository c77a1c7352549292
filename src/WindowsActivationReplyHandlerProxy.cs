/*
 * Stands in for an activation reply handler on the other side of the connection, so a caller can
 * report that activation succeeded or failed. Each report is a 9-byte request (stub id, module
 * byte, function id) with no arguments and no result. Reference counting and release work as in
 * the activation control proxy: the accumulated count goes out in a remove-reference message, and
 * then the proxy is unregistered.
 */
using System;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
  internal class WindowsActivationReplyHandlerProxy: IWindowsActivationReplyHandler, IProxy
  {
    public int StubId { get; private set; }
    internal WindowsActivationReplyHandlerProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
    {
      StubId = stubId;
      mConnectionHandler = connectionHandler;
      mBrokers = brokers;
      mModuleId = mConnectionHandler.GetModuleId("cosi");
    }
    
    /// <summary>
    /// Exceptions are swallowed because one escaping a finalizer would terminate the process.
    /// </summary>
    ~WindowsActivationReplyHandlerProxy()
    {
      try { 
        if(!mDisposed)
        {
          ReleaseReferences();
        }
      }
      catch (Exception ) { }
    }

    public void ReleaseReferences()
    {
      mDisposed = true;
      if(mConnectionHandler.IsConnected)
      {
        // The message is 13 bytes: the 9-byte header plus the 4-byte reference count.
        ByteStream toSend = mConnectionHandler.Allocate(9 + 4);
        IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
        ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
        IntMarshaller.Encode(toSend.Writer, (Int32)(FunctionID.WINDOWSACTIVATIONREPLYHANDLER__REMOVE_REF), mConnectionHandler);
        IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);
        // send code that removes reference
        ByteStream result = mConnectionHandler.Send(toSend, true);
        mConnectionHandler.Free(result);
      }
      // This runs whether or not a message could be sent.
      mConnectionHandler.RemoveProxy(StubId);
    }

    public void IncreaseReferenceCount()
    {
      lock(this)
      {
       mReferenceCount++;
      }
    }
  
    public void ActivationSucceeded()
    {
      Int32 funcLength = 9;
      ByteStream toSend = mConnectionHandler.Allocate(funcLength);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (Int32)(FunctionID.WINDOWSACTIVATIONREPLYHANDLER_ACTIVATION_SUCCEEDED), mConnectionHandler);

      ByteStream result = mConnectionHandler.Send(toSend, true);
      mConnectionHandler.Free(result);
      // Keeps the proxy alive until the reply is back, so the finalizer cannot release the remote
      // reference mid-call.
      GC.KeepAlive(this);
    }

    public void ActivationFailed()
    {
      Int32 funcLength = 9;
      ByteStream toSend = mConnectionHandler.Allocate(funcLength);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (Int32)(FunctionID.WINDOWSACTIVATIONREPLYHANDLER_ACTIVATION_FAILED), mConnectionHandler);

      ByteStream result = mConnectionHandler.Send(toSend, true);
      mConnectionHandler.Free(result);
      GC.KeepAlive(this);
    }

    private bool mDisposed = false;
    private ConnectionHandler mConnectionHandler;
    private readonly IInterfaceBrokers mBrokers;
    /// <summary>
    /// Starts at 1. IncreaseReferenceCount adds one under a lock, and ReleaseReferences sends the
    /// total.
    /// </summary>
    private Int32 mReferenceCount = 1;
    private Byte mModuleId;
  }
} // namespace Cosi
