/*
 * Receives calls for a local install-certificate reply handler and dispatches them by method id. A
 * done message is decoded into a result and six counts, which are passed to the wrapped instance's
 * Done. A remove-ref message passes the decoded amount to the connection handler to lower this
 * stub's count. Each handled message gets an empty reply. Any other method id is fatal.
 */
using Dus = Ixvera.Proglibs.Dus.Dus;
using Int32Marshaller = Ixvera.Proglibs.Ipc2.IntMarshaller;
using ByteMarshaller = Ixvera.Proglibs.Ipc2.ByteMarshaller;
using ByteStream = Ixvera.Proglibs.Ipc2.ByteStream;
using ConnectionHandler = Ixvera.Proglibs.Ipc2.ConnectionHandler;
using IStub = Ixvera.Proglibs.Ipc2.IStub;
using IProxy = Ixvera.Proglibs.Ipc2.IProxy;
using Enum = System.Enum;

namespace Ixvera.IFace.Cosi {
internal class InstallCertificateReplyHandlerStub : IStub
{
  private readonly byte mModuleId;
  private readonly ConnectionHandler mConnection;
  private readonly IInterfaceBrokers mBrokers;

  internal InstallCertificateReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IInstallCertificateReplyHandler instance)
  {
    mModuleId = ch.GetModuleId("cosi");
    Key = key;
    Id = id;
    mConnection = ch;
    mBrokers = brokers;
    Instance = instance;
  }
  
  internal IInstallCertificateReplyHandler Instance { get; }

  public int Id { get; }

  public object Key { get; }

  /// <summary>
  /// Starts at 1 and is lowered by the amounts carried in remove-ref messages.
  /// </summary>
  private int mReferenceCount = 1 ;
  
  public bool LogCall(int methodId)
  {
    return true ;
  }

  public ByteStream Receive(ByteStream data, ConnectionHandler ch)
  {
    ByteStream sendstream = null;
    // Discards the module byte. The stub id is not read here.
    ByteMarshaller.Decode(data.Reader, ch);
    int functionID = Int32Marshaller.Decode(data.Reader, ch);
    FunctionID opcode = (FunctionID)functionID;
    switch (opcode)
    {
      case FunctionID.INSTALLCERTIFICATEREPLYHANDLER__REMOVE_REF:
        int decreaseAmount = Int32Marshaller.Decode(data.Reader, ch);
        DecreaseReferenceCountLocked(decreaseAmount);
        sendstream = ch.Allocate(0);
        ch.Free(data);
        break;
      case FunctionID.INSTALLCERTIFICATEREPLYHANDLER_DONE:
       // Decode order mirrors the proxy's Done: the result first, then three found counts, then
       // three installed counts. Reordering either side shifts every value.
       CertificateInstallResult result1 = CertificateInstallResultMarshaller.Decode(data.Reader, ch);
       int nofFoundRootCertificates1 = Int32Marshaller.Decode(data.Reader, ch);
       int nofFoundIntermediateCertificates1 = Int32Marshaller.Decode(data.Reader, ch);
       int nofFoundIdentityCertificates1 = Int32Marshaller.Decode(data.Reader, ch);
       int nofInstalledRootCertificates1 = Int32Marshaller.Decode(data.Reader, ch);
       int nofInstalledIntermediateCertificates1 = Int32Marshaller.Decode(data.Reader, ch);
       int nofInstalledIdentityCertificates1 = Int32Marshaller.Decode(data.Reader, ch);
        // Released after the last argument is read and before Instance.Done runs.
        ch.Free(data);
        Instance.Done(result1, nofFoundRootCertificates1, nofFoundIntermediateCertificates1, nofFoundIdentityCertificates1, nofInstalledRootCertificates1, nofInstalledIntermediateCertificates1, nofInstalledIdentityCertificates1);
        int replySize = 0;
        // Done returns nothing, so the reply carries no payload.
        sendstream = ch.Allocate(replySize);
        break;
      default:
        // Fatal for an unrecognised id, and the method then returns null.
        Dus.Fatal("Unsupported method: " + functionID);
        break;      
    }
    return sendstream;
  }

  public void IncreaseReferenceCount()
  {
    mReferenceCount++;
  }

  public int DecreaseReferenceCount(int amount)
  {
    mReferenceCount-=amount;
    // For example, a count of 3 lowered by 2 leaves 1, while lowering by 4 fails the check.
    Dus.Assert(mReferenceCount>=0, "Negative reference count");
    return mReferenceCount;
  }

  private void DecreaseReferenceCountLocked(int amount)
  {
    // Hands this stub, the amount and the handler interface type to the connection handler.
    mConnection.DecreaseStubReferenceCount(this, amount, typeof(IInstallCertificateReplyHandler));
  }
}
}
