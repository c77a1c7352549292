/*
 * Receives calls for a local delete-trusted-certificates reply handler and dispatches them by
 * method id. A done message has its result decoded and forwarded to the wrapped instance. A
 * remove-ref message lowers the reference count through the connection handler. Each handled
 * message is answered with an empty reply stream.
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
internal class DeleteTrustedCertificatesReplyHandlerStub : IStub
{
  private readonly byte mModuleId;
  private readonly ConnectionHandler mConnection;
  private readonly IInterfaceBrokers mBrokers;

  internal DeleteTrustedCertificatesReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IDeleteTrustedCertificatesReplyHandler instance)
  {
    mModuleId = ch.GetModuleId("cosi");
    Key = key;
    Id = id;
    mConnection = ch;
    mBrokers = brokers;
    Instance = instance;
  }
  
  internal IDeleteTrustedCertificatesReplyHandler Instance { get; }

  public int Id { get; }

  public object Key { get; }

  /// <summary>
  /// Starts at 1 and is lowered by the counts that proxies send in remove-ref messages.
  /// </summary>
  private int mReferenceCount = 1 ;
  
  public bool LogCall(int methodId)
  {
    return true ;
  }

  public ByteStream Receive(ByteStream data, ConnectionHandler ch)
  {
    ByteStream sendstream = null;
    // The module byte is read and discarded. The stub id that the proxy writes first is not read
    // in this method.
    ByteMarshaller.Decode(data.Reader, ch);
    int functionID = Int32Marshaller.Decode(data.Reader, ch);
    FunctionID opcode = (FunctionID)functionID;
    switch (opcode)
    {
      case FunctionID.DELETETRUSTEDCERTIFICATESREPLYHANDLER__REMOVE_REF:
        int decreaseAmount = Int32Marshaller.Decode(data.Reader, ch);
        DecreaseReferenceCountLocked(decreaseAmount);
        sendstream = ch.Allocate(0);
        ch.Free(data);
        break;
      case FunctionID.DELETETRUSTEDCERTIFICATESREPLYHANDLER_DONE:
       DeleteTrustedCertificatesResult result1 = DeleteTrustedCertificatesResultMarshaller.Decode(data.Reader, ch);
        // Freed once every argument is decoded and before the handler runs, so nothing may read
        // data after this point.
        ch.Free(data);
        Instance.Done(result1);
        int sizeZRIH2D = 0;
        sendstream = ch.Allocate(sizeZRIH2D);
        break;
      default:
        // An unknown method id is fatal, and sendstream stays null.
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
    // For example, a count of 1 lowered by 1 returns 0, while lowering it by 2 trips this
    // assertion.
    Dus.Assert(mReferenceCount>=0, "Negative reference count");
    return mReferenceCount;
  }

  private void DecreaseReferenceCountLocked(int amount)
  {
    mConnection.DecreaseStubReferenceCount(this, amount, typeof(IDeleteTrustedCertificatesReplyHandler));
  }
}
}
