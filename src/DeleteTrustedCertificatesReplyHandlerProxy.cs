/*
 * Stands in for a remote delete-trusted-certificates reply handler. Done packs its call into a
 * message holding the stub id, the module id byte, the method id and the marshalled result, and
 * sends it over the connection handler. Extra references are counted locally and returned to the
 * stub in one remove-ref message when ReleaseReferences runs, either explicitly or from the
 * finalizer. After that message the proxy unregisters itself.
 */
using Dus = Ixvera.Proglibs.Dus.Dus;
using Int32Marshaller = Ixvera.Proglibs.Ipc2.IntMarshaller;
using ByteMarshaller = Ixvera.Proglibs.Ipc2.ByteMarshaller;
using ByteStream = Ixvera.Proglibs.Ipc2.ByteStream;
using ConnectionHandler = Ixvera.Proglibs.Ipc2.ConnectionHandler;
using IStub = Ixvera.Proglibs.Ipc2.IStub;
using IProxy = Ixvera.Proglibs.Ipc2.IProxy;

namespace Ixvera.IFace.Cosi {
internal class DeleteTrustedCertificatesReplyHandlerProxy : IDeleteTrustedCertificatesReplyHandler, IProxy
{
  private bool mDisposed = false;
  private ConnectionHandler mConnectionHandler;
  private readonly IInterfaceBrokers mBrokers;
  private byte mModuleId;
  public int StubId { get; }

  /// <summary>
  /// Starts at 1 for the reference taken at creation. ReleaseReferences sends the whole count at
  /// once, so a proxy handed out three times tells the stub to drop 3.
  /// </summary>
  private int mReferenceCount = 1;

  internal DeleteTrustedCertificatesReplyHandlerProxy(int stubId, ConnectionHandler connectionHandler,
      IInterfaceBrokers brokers)
  {
    StubId = stubId;
    mConnectionHandler = connectionHandler;
    mBrokers = brokers;
    mModuleId = mConnectionHandler.GetModuleId("cosi");
  }

  ~DeleteTrustedCertificatesReplyHandlerProxy()
  {
    try
    {
      if (!mDisposed)
      {
        ReleaseReferences();
      }
    }
    catch (System.Exception)
    {
      // Avoid exceptions when releasing references if links to process are down.      
    }
  }

  public void ReleaseReferences()
  {
    // Set first, so the finalizer does not send a second release after an explicit one.
    mDisposed = true;
    if (mConnectionHandler.IsConnected)
    {
      const int methodId = (int) FunctionID.DELETETRUSTEDCERTIFICATESREPLYHANDLER__REMOVE_REF;
      // 9 header bytes (4 for the stub id, 1 for the module id, 4 for the method id) plus 4 for
      // the reference count.
      ByteStream sendstreamZRIH2D = mConnectionHandler.Allocate((9)+ 4);
      Int32Marshaller.Encode(sendstreamZRIH2D.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(sendstreamZRIH2D.Writer, mModuleId, mConnectionHandler);
      Int32Marshaller.Encode(sendstreamZRIH2D.Writer, methodId, mConnectionHandler);
      Int32Marshaller.Encode(sendstreamZRIH2D.Writer, mReferenceCount, mConnectionHandler);
      ByteStream receivedstreamZRIH2D = mConnectionHandler.Send(sendstreamZRIH2D, true);
      mConnectionHandler.Free(receivedstreamZRIH2D);
    }
    // Runs even when disconnected, so the proxy is always unregistered locally.
    mConnectionHandler.RemoveProxy(StubId);
  }

  public void IncreaseReferenceCount()
  {
    lock (this)
    {
      mReferenceCount++;
    }
  }

  public void Done(DeleteTrustedCertificatesResult result)
  {
    const int methodId = (int) FunctionID.DELETETRUSTEDCERTIFICATESREPLYHANDLER_DONE;
    int sizeZRIH2D = 9;
    sizeZRIH2D += DeleteTrustedCertificatesResultMarshaller.SizeOf(result);
    ByteStream sendstreamZRIH2D = mConnectionHandler.Allocate(sizeZRIH2D);
    Int32Marshaller.Encode(sendstreamZRIH2D.Writer, StubId, mConnectionHandler);
    ByteMarshaller.Encode(sendstreamZRIH2D.Writer, mModuleId, mConnectionHandler);
    Int32Marshaller.Encode(sendstreamZRIH2D.Writer, methodId, mConnectionHandler);
    DeleteTrustedCertificatesResultMarshaller.Encode(sendstreamZRIH2D.Writer, result, mConnectionHandler);
    ByteStream receivedstreamZRIH2D = mConnectionHandler.Send(sendstreamZRIH2D, true);
    mConnectionHandler.Free(receivedstreamZRIH2D);
    // Keeps this proxy reachable until Send has returned, so the finalizer cannot release its
    // references while the call is still in flight.
    System.GC.KeepAlive(this);
  }
}
}
