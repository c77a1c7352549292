using System;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi {
  /// <summary>
  /// WebServer class description
  /// </summary>
  
  
  internal class WebServerProxy
      : IWebServer, IProxy
  {
    public int StubId { get; }
    /// <summary>
    /// Stops the finalizer from repeating a release already done.
    /// </summary>
    private bool mDisposed = false;
    private ConnectionHandler mConnectionHandler;
    /// <summary>
    /// Sent whole in the remove-ref message, so the stub drops every counted reference at once.
    /// </summary>
    private int mReferenceCount = 1;
    private readonly IInterfaceBrokers mBrokers;
    private byte mModuleId;
  


    internal WebServerProxy(int stubId,
      ConnectionHandler connectionHandler,
      IInterfaceBrokers brokers)
    {
      StubId = stubId;
      mConnectionHandler = connectionHandler;
      mBrokers = brokers;
      mModuleId = mConnectionHandler.GetModuleId("cosi");
    }

    /// <summary>
    /// Exceptions are caught because one leaving a finalizer ends the process.
    /// </summary>
    ~WebServerProxy()
    {
      try
      {
        if (!mDisposed)
        {
          ReleaseReferences();
        }
      }
      catch (Exception)
      {
        // Ignore exceptions in destructor
      }
    }

    public void ReleaseReferences()
    {
      mDisposed = true;
      // Without a connection the remote release is skipped, but the proxy is still removed from
      // the handler below.
      if (mConnectionHandler.IsConnected)
      {
        // 13 is the 9-byte header plus the 4-byte count.
        ByteStream stream = mConnectionHandler.Allocate(13);

        IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
        ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
        IntMarshaller.Encode(stream.Writer, (int)FunctionID.WEBSERVER__REMOVE_REF, mConnectionHandler);
        IntMarshaller.Encode(stream.Writer, mReferenceCount, mConnectionHandler);

        ByteStream result = mConnectionHandler.Send(stream, true);
        mConnectionHandler.Free(result);
      }

      mConnectionHandler.RemoveProxy(StubId);
    }

    public void IncreaseReferenceCount()
    {
      lock (this)
      {
        mReferenceCount += 1;
      }
    }

 

    public void EnableApplication(WebApplication app)
    {
      // 9 header bytes plus the application's encoded size.
      int size = 9;
      size += WebApplicationMarshaller.SizeOf(app);
      ByteStream stream = mConnectionHandler.Allocate(size);
  
      IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(stream.Writer, (int)FunctionID.WEBSERVER_ENABLE_APPLICATION, mConnectionHandler);
  
      WebApplicationMarshaller.Encode(stream.Writer, app, mConnectionHandler);
  
      ByteStream result = mConnectionHandler.Send(stream, true);
      mConnectionHandler.Free(result);
      // Holds the proxy alive until the reply arrives, so its finalizer cannot release the stub
      // during the call.
      GC.KeepAlive(this);
    }
  
  
    public void DisableApplication(WebApplication app)
    {
      int size = 9;
      size += WebApplicationMarshaller.SizeOf(app);
      ByteStream stream = mConnectionHandler.Allocate(size);
  
      IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(stream.Writer, (int)FunctionID.WEBSERVER_DISABLE_APPLICATION, mConnectionHandler);
  
      WebApplicationMarshaller.Encode(stream.Writer, app, mConnectionHandler);
  
      ByteStream result = mConnectionHandler.Send(stream, true);
      mConnectionHandler.Free(result);
      GC.KeepAlive(this);
    }
  
  }

}
