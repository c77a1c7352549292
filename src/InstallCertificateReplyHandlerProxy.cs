/*
 * Stands in for a remote install-certificate reply handler. Done serialises a result and six
 * certificate counts into one message after a 9-byte header and sends it through the connection
 * handler. The counts cover found and installed certificates, each split into root, intermediate
 * and identity. IncreaseReferenceCount adds to a local reference count. ReleaseReferences, called
 * explicitly or from the finalizer, passes that count to the remote stub in a single remove-ref
 * message and then unregisters the proxy.
 */
using Dus = Ixvera.Proglibs.Dus.Dus;
using Int32Marshaller = Ixvera.Proglibs.Ipc2.IntMarshaller;
using ByteMarshaller = Ixvera.Proglibs.Ipc2.ByteMarshaller;
using ByteStream = Ixvera.Proglibs.Ipc2.ByteStream;
using ConnectionHandler = Ixvera.Proglibs.Ipc2.ConnectionHandler;
using IStub = Ixvera.Proglibs.Ipc2.IStub;
using IProxy = Ixvera.Proglibs.Ipc2.IProxy;

namespace Ixvera.IFace.Cosi {
internal class InstallCertificateReplyHandlerProxy : IInstallCertificateReplyHandler, IProxy
{
  private bool mDisposed = false;
  private ConnectionHandler mConnectionHandler;
  private readonly IInterfaceBrokers mBrokers;
  private byte mModuleId;
  public int StubId { get; }

  /// <summary>
  /// Starts at 1 for the creating reference, and the whole value is sent in the remove-ref message.
  /// </summary>
  private int mReferenceCount = 1;

  internal InstallCertificateReplyHandlerProxy(int stubId, ConnectionHandler connectionHandler,
      IInterfaceBrokers brokers)
  {
    StubId = stubId;
    mConnectionHandler = connectionHandler;
    mBrokers = brokers;
    mModuleId = mConnectionHandler.GetModuleId("cosi");
  }

  /// <summary>
  /// Releases only if ReleaseReferences has not already run. Any exception is swallowed, because
  /// finalizers must not throw.
  /// </summary>
  ~InstallCertificateReplyHandlerProxy()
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
    mDisposed = true;
    // When disconnected no message is sent, but the proxy is still removed from the connection
    // handler below.
    if (mConnectionHandler.IsConnected)
    {
      const int methodId = (int) FunctionID.INSTALLCERTIFICATEREPLYHANDLER__REMOVE_REF;
      // 9 header bytes plus one 4-byte count.
      ByteStream sendstreamROHEQB = mConnectionHandler.Allocate((9)+ 4);
      Int32Marshaller.Encode(sendstreamROHEQB.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(sendstreamROHEQB.Writer, mModuleId, mConnectionHandler);
      Int32Marshaller.Encode(sendstreamROHEQB.Writer, methodId, mConnectionHandler);
      Int32Marshaller.Encode(sendstreamROHEQB.Writer, mReferenceCount, mConnectionHandler);
      ByteStream receivedstreamROHEQB = mConnectionHandler.Send(sendstreamROHEQB, true);
      mConnectionHandler.Free(receivedstreamROHEQB);
    }
    mConnectionHandler.RemoveProxy(StubId);
  }

  public void IncreaseReferenceCount()
  {
    // Locked so that concurrent increments are not lost.
    lock (this)
    {
      mReferenceCount++;
    }
  }

  public void Done(CertificateInstallResult result, int nofFoundRootCertificates, int nofFoundIntermediateCertificates, int nofFoundIdentityCertificates, int nofInstalledRootCertificates, int nofInstalledIntermediateCertificates, int nofInstalledIdentityCertificates)
  {
    const int methodId = (int) FunctionID.INSTALLCERTIFICATEREPLYHANDLER_DONE;
    // The header is 4 bytes of stub id, 1 byte of module id and 4 bytes of method id. The total is
    // 9 plus the result size plus 6 × 4; for a result taking 4 bytes that is 37.
    int sizeROHEQB = 9;
    sizeROHEQB += CertificateInstallResultMarshaller.SizeOf(result);
    sizeROHEQB += Int32Marshaller.SizeOf(nofFoundRootCertificates);
    sizeROHEQB += Int32Marshaller.SizeOf(nofFoundIntermediateCertificates);
    sizeROHEQB += Int32Marshaller.SizeOf(nofFoundIdentityCertificates);
    sizeROHEQB += Int32Marshaller.SizeOf(nofInstalledRootCertificates);
    sizeROHEQB += Int32Marshaller.SizeOf(nofInstalledIntermediateCertificates);
    sizeROHEQB += Int32Marshaller.SizeOf(nofInstalledIdentityCertificates);
    ByteStream sendstreamROHEQB = mConnectionHandler.Allocate(sizeROHEQB);
    Int32Marshaller.Encode(sendstreamROHEQB.Writer, StubId, mConnectionHandler);
    ByteMarshaller.Encode(sendstreamROHEQB.Writer, mModuleId, mConnectionHandler);
    Int32Marshaller.Encode(sendstreamROHEQB.Writer, methodId, mConnectionHandler);
    // Arguments must be written in the order the stub decodes them: the result, then found root,
    // intermediate and identity, then installed root, intermediate and identity.
    CertificateInstallResultMarshaller.Encode(sendstreamROHEQB.Writer, result, mConnectionHandler);
    Int32Marshaller.Encode(sendstreamROHEQB.Writer, nofFoundRootCertificates, mConnectionHandler);
    Int32Marshaller.Encode(sendstreamROHEQB.Writer, nofFoundIntermediateCertificates, mConnectionHandler);
    Int32Marshaller.Encode(sendstreamROHEQB.Writer, nofFoundIdentityCertificates, mConnectionHandler);
    Int32Marshaller.Encode(sendstreamROHEQB.Writer, nofInstalledRootCertificates, mConnectionHandler);
    Int32Marshaller.Encode(sendstreamROHEQB.Writer, nofInstalledIntermediateCertificates, mConnectionHandler);
    Int32Marshaller.Encode(sendstreamROHEQB.Writer, nofInstalledIdentityCertificates, mConnectionHandler);
    ByteStream receivedstreamROHEQB = mConnectionHandler.Send(sendstreamROHEQB, true);
    mConnectionHandler.Free(receivedstreamROHEQB);
    // Holds the proxy alive until Send returns, so the finalizer cannot release it during the
    // call.
    System.GC.KeepAlive(this);
  }
}
}
