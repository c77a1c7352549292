/*
 * Forwards calls to a remote install-self-signed-certificate reply handler. Done writes a 9-byte
 * header followed by the marshalled result and sends it on the connection. A reference count that
 * starts at 1 and grows through IncreaseReferenceCount is handed back to the stub in one
 * remove-ref message. That message is sent by ReleaseReferences, which the finalizer also calls if
 * no explicit release happened, and the proxy is then unregistered.
 */
using Dus = Ixvera.Proglibs.Dus.Dus;
using Int32Marshaller = Ixvera.Proglibs.Ipc2.IntMarshaller;
using ByteMarshaller = Ixvera.Proglibs.Ipc2.ByteMarshaller;
using ByteStream = Ixvera.Proglibs.Ipc2.ByteStream;
using ConnectionHandler = Ixvera.Proglibs.Ipc2.ConnectionHandler;
using IStub = Ixvera.Proglibs.Ipc2.IStub;
using IProxy = Ixvera.Proglibs.Ipc2.IProxy;

namespace Ixvera.IFace.Cosi {
internal class InstallSelfSignedCertificateReplyHandlerProxy : IInstallSelfSignedCertificateReplyHandler, IProxy
{
  private bool mDisposed = false;
  private ConnectionHandler mConnectionHandler;
  private readonly IInterfaceBrokers mBrokers;
  private byte mModuleId;
  public int StubId { get; }

  /// <summary>
  /// Sent as a whole in the remove-ref message. For example, two extra references give 3.
  /// </summary>
  private int mReferenceCount = 1;

  internal InstallSelfSignedCertificateReplyHandlerProxy(int stubId, ConnectionHandler connectionHandler,
      IInterfaceBrokers brokers)
  {
    StubId = stubId;
    mConnectionHandler = connectionHandler;
    mBrokers = brokers;
    mModuleId = mConnectionHandler.GetModuleId("cosi");
  }

  /// <summary>
  /// Skips the release if it already ran, and suppresses exceptions because the connection may be
  /// gone.
  /// </summary>
  ~InstallSelfSignedCertificateReplyHandlerProxy()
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
    // Marked before sending, so a later finalizer run does nothing.
    mDisposed = true;
    if (mConnectionHandler.IsConnected)
    {
      const int methodId = (int) FunctionID.INSTALLSELFSIGNEDCERTIFICATEREPLYHANDLER__REMOVE_REF;
      // Header of 9 bytes, plus 4 for the reference count.
      ByteStream sendstreamUYPZ47 = mConnectionHandler.Allocate((9)+ 4);
      Int32Marshaller.Encode(sendstreamUYPZ47.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(sendstreamUYPZ47.Writer, mModuleId, mConnectionHandler);
      Int32Marshaller.Encode(sendstreamUYPZ47.Writer, methodId, mConnectionHandler);
      Int32Marshaller.Encode(sendstreamUYPZ47.Writer, mReferenceCount, mConnectionHandler);
      ByteStream receivedstreamUYPZ47 = mConnectionHandler.Send(sendstreamUYPZ47, true);
      mConnectionHandler.Free(receivedstreamUYPZ47);
    }
    // Unregistered locally whether or not the message could be sent.
    mConnectionHandler.RemoveProxy(StubId);
  }

  public void IncreaseReferenceCount()
  {
    lock (this)
    {
      mReferenceCount++;
    }
  }

  public void Done(CertificateInstallResult result)
  {
    const int methodId = (int) FunctionID.INSTALLSELFSIGNEDCERTIFICATEREPLYHANDLER_DONE;
    // 9 = 4 (stub id) + 1 (module id) + 4 (method id). The result's marshalled size is added next.
    int sizeUYPZ47 = 9;
    sizeUYPZ47 += CertificateInstallResultMarshaller.SizeOf(result);
    ByteStream sendstreamUYPZ47 = mConnectionHandler.Allocate(sizeUYPZ47);
    Int32Marshaller.Encode(sendstreamUYPZ47.Writer, StubId, mConnectionHandler);
    ByteMarshaller.Encode(sendstreamUYPZ47.Writer, mModuleId, mConnectionHandler);
    Int32Marshaller.Encode(sendstreamUYPZ47.Writer, methodId, mConnectionHandler);
    CertificateInstallResultMarshaller.Encode(sendstreamUYPZ47.Writer, result, mConnectionHandler);
    ByteStream receivedstreamUYPZ47 = mConnectionHandler.Send(sendstreamUYPZ47, true);
    mConnectionHandler.Free(receivedstreamUYPZ47);
    // Stops the finalizer from releasing this proxy before Send has completed.
    System.GC.KeepAlive(this);
  }
}
}
