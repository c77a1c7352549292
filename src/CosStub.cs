/*
 * Dispatches requests for one ICos object on the server. Receive reads the function id, decodes
 * the arguments, calls the wrapped instance and encodes the result into a reply buffer. It answers
 * COS__CONNECT with the instance's own reference and the server version. It handles
 * COS__REMOVE_REF by subtracting the client's count through the connection handler. Key, Id and
 * Instance are fixed at construction.
 */
using Ipc2 = Ixvera.Proglibs.Ipc2;
using Dus = Ixvera.Proglibs.Dus.Dus;

namespace Ixvera.IFace.Cosi {
  internal class CosStub : Ipc2.IStub {
    private readonly byte mModuleId;
    private readonly Ipc2.ConnectionHandler mConnection;
    private readonly IInterfaceBrokers mBrokers;
    private const string SERVER_VERSION = "5.3.0";

    internal CosStub(object key, int id, Ipc2.ConnectionHandler ch,
      IInterfaceBrokers brokers, ICos instance)
    {
      mModuleId = ch.GetModuleId("cosi");
      Key = key;
      Id = id;
      mConnection = ch;
      mBrokers = brokers;
      Instance = instance;
    }

    internal ICos Instance { get; }
    public int Id { get; }
    public object Key { get; }

    /// <summary>
    /// Every method id is logged; the argument is not checked.
    /// </summary>
    public bool LogCall(int methodId) {
      return true;
    }

    // Must be thread-safe
    public Ipc2.ByteStream Receive(Ipc2.ByteStream data, Ipc2.ConnectionHandler ch) {
      Ipc2.ByteStream toReply = null;
      // The module byte is read and discarded, so that the function id after it is read from the
      // right position.
      Ipc2.ByteMarshaller.Decode(data.Reader, ch);
      int functionId = Ipc2.IntMarshaller.Decode(data.Reader, ch);
      FunctionID function = (FunctionID)functionId;
      switch (function) {
      case FunctionID.COS__CONNECT:
        // The reply buffer is allocated before the request is freed. The reply is the stub id for
        // Instance followed by SERVER_VERSION, which the client compares with its own version.
        int sizeOfOutParams = 0;
        sizeOfOutParams += CosMarshaller.SizeOf(Instance);
        sizeOfOutParams += Ipc2.StringMarshaller.SizeOf(SERVER_VERSION);
        toReply = ch.Allocate(sizeOfOutParams);
        ch.Free(data);
        CosMarshaller.Encode(toReply.Writer, Instance, ch, mBrokers);
        Ipc2.StringMarshaller.Encode(toReply.Writer, SERVER_VERSION, ch);
        break;
      case FunctionID.COS__REMOVE_REF:
        // The client's accumulated count is read before the request is freed. The reply is empty.
        int amount = Ipc2.IntMarshaller.Decode(data.Reader, ch);
        DecreaseReferenceCountLocked(amount);
        toReply = ch.Allocate(0);
        ch.Free(data);
        break;
  case FunctionID.COS_GET_SETTINGS_SERVER:
    // Arguments are decoded and the request is freed before the instance is called, so the request
    // buffer is not held during the call.
    string name = Ipc2.StringMarshaller.Decode(data.Reader, ch);
    ch.Free(data);
    ISettings ret_val = Instance.GetSettingsServer(name);
    int sizeOfRetVal = 0;
    sizeOfRetVal += SettingsMarshaller.SizeOf(ret_val);
    toReply = ch.Allocate(sizeOfRetVal);
    SettingsMarshaller.Encode(toReply.Writer, ret_val, ch, mBrokers);
    break;
  case FunctionID.COS_REGISTER_CLIENT:
    string name_1 = Ipc2.StringMarshaller.Decode(data.Reader, ch);
    ch.Free(data);
    IServerSession ret_val_1 = Instance.RegisterClient(name_1);
    int sizeOfRetVal_1 = 0;
    sizeOfRetVal_1 += ServerSessionMarshaller.SizeOf(ret_val_1);
    toReply = ch.Allocate(sizeOfRetVal_1);
    ServerSessionMarshaller.Encode(toReply.Writer, ret_val_1, ch, mBrokers);
    break;
  case FunctionID.COS_REGISTER_RIPUNITS_RESOURCE_PROVIDER:
    string clientName = Ipc2.StringMarshaller.Decode(data.Reader, ch);
    ch.Free(data);
    IRipunitsResourceProvider ret_val_2 = Instance.RegisterRipunitsResourceProvider(clientName);
    int sizeOfRetVal_2 = 0;
    sizeOfRetVal_2 += RipunitsResourceProviderMarshaller.SizeOf(ret_val_2);
    toReply = ch.Allocate(sizeOfRetVal_2);
    RipunitsResourceProviderMarshaller.Encode(toReply.Writer, ret_val_2, ch, mBrokers);
    break;
      default:
        // An unknown function id is fatal, and toReply stays null.
        Dus.Fatal("Unsupported method: " + functionId);
        break;
      }
      return toReply;
    }

    public void IncreaseReferenceCount() {
      ++mReferenceCount;
    }

    /// <summary>
    /// Returns the remaining count. For example, a count of 3 minus 3 gives 0, while minus 4 gives
    /// -1 and fails the assertion.
    /// </summary>
    public int DecreaseReferenceCount(int amount) {
      mReferenceCount -= amount;
      Dus.Assert(mReferenceCount >= 0, "Negative reference count");
      return mReferenceCount;
    }
    /// <summary>
    /// Passes this stub and the ICos type to the connection handler instead of changing the count
    /// directly.
    /// </summary>
    private void DecreaseReferenceCountLocked(int amount) {
      mConnection.DecreaseStubReferenceCount(this, amount, typeof(ICos));
    }
    private int mReferenceCount = 1;
  }
}
