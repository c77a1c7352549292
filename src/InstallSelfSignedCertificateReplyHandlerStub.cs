/*
 * Dispatches incoming calls to a local install-self-signed-certificate reply handler. For a done
 * call it decodes the result, frees the request and calls the instance. For a remove-ref call it
 * passes the decoded amount to the connection handler to lower this stub's count. Both cases reply
 * with an empty stream, and any other method id is fatal.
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
internal class InstallSelfSignedCertificateReplyHandlerStub : IStub
{
  private readonly byte mModuleId;
  private readonly ConnectionHandler mConnection;
  private readonly IInterfaceBrokers mBrokers;

  internal InstallSelfSignedCertificateReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IInstallSelfSignedCertificateReplyHandler instance)
  {
    mModuleId = ch.GetModuleId("cosi");
    Key = key;
    Id = id;
    mConnection = ch;
    mBrokers = brokers;
    Instance = instance;
  }
  
  internal IInstallSelfSignedCertificateReplyHandler Instance { get; }

  public int Id { get; }

  public object Key { get; }

  /// <summary>
  /// Initial reference from creation. Proxies lower it by the counts they send.
  /// </summary>
  private int mReferenceCount = 1 ;
  
  public bool LogCall(int methodId)
  {
    return true ;
  }

  public ByteStream Receive(ByteStream data, ConnectionHandler ch)
  {
    ByteStream sendstream = null;
    // The module id byte is skipped. The stub id is not read in this method.
    ByteMarshaller.Decode(data.Reader, ch);
    int functionID = Int32Marshaller.Decode(data.Reader, ch);
    FunctionID opcode = (FunctionID)functionID;
    switch (opcode)
    {
      case FunctionID.INSTALLSELFSIGNEDCERTIFICATEREPLYHANDLER__REMOVE_REF:
        int decreaseAmount = Int32Marshaller.Decode(data.Reader, ch);
        DecreaseReferenceCountLocked(decreaseAmount);
        sendstream = ch.Allocate(0);
        ch.Free(data);
        break;
      case FunctionID.INSTALLSELFSIGNEDCERTIFICATEREPLYHANDLER_DONE:
       CertificateInstallResult result1 = CertificateInstallResultMarshaller.Decode(data.Reader, ch);
        // The request is freed before the handler call, after its only argument has been decoded.
        ch.Free(data);
        Instance.Done(result1);
        int sizeUYPZ47 = 0;
        sendstream = ch.Allocate(sizeUYPZ47);
        break;
      default:
        // Unsupported ids end in Dus.Fatal, leaving sendstream null.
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
    // For example, 2 minus 2 returns 0, while 2 minus 3 breaks this assertion.
    Dus.Assert(mReferenceCount>=0, "Negative reference count");
    return mReferenceCount;
  }

  private void DecreaseReferenceCountLocked(int amount)
  {
    mConnection.DecreaseStubReferenceCount(this, amount, typeof(IInstallSelfSignedCertificateReplyHandler));
  }
}
}
