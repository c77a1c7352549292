/*
 * Serves one IPrivateNetworkSettings object. Receive skips the module byte and switches on the
 * function id. It either lowers the reference count by the amount a client releases, or calls
 * GetControllerProxySettings and encodes the result as the reply. Any other id is fatal.
 */
using Ipc2 = Ixvera.Proglibs.Ipc2;
using Dus = Ixvera.Proglibs.Dus.Dus;

namespace Ixvera.IFace.Cosi {
  internal class PrivateNetworkSettingsStub : Ipc2.IStub {
    private readonly byte mModuleId;
    private readonly Ipc2.ConnectionHandler mConnection;
    private readonly IInterfaceBrokers mBrokers;

    internal PrivateNetworkSettingsStub(object key, int id, Ipc2.ConnectionHandler ch,
      IInterfaceBrokers brokers, IPrivateNetworkSettings instance)
    {
      mModuleId = ch.GetModuleId("cosi");
      Key = key;
      Id = id;
      mConnection = ch;
      mBrokers = brokers;
      Instance = instance;
    }

    internal IPrivateNetworkSettings Instance { get; }
    public int Id { get; }
    public object Key { get; }

    public bool LogCall(int methodId) {
      return true;
    }

    // Must be thread-safe
    public Ipc2.ByteStream Receive(Ipc2.ByteStream data, Ipc2.ConnectionHandler ch) {
      Ipc2.ByteStream toReply = null;
      // This read only moves past the module byte to the function id.
      Ipc2.ByteMarshaller.Decode(data.Reader, ch);
      int functionId = Ipc2.IntMarshaller.Decode(data.Reader, ch);
      FunctionID function = (FunctionID)functionId;
      switch (function) {
      case FunctionID.PRIVATENETWORKSETTINGS__REMOVE_REF:
        int amount = Ipc2.IntMarshaller.Decode(data.Reader, ch);
        DecreaseReferenceCountLocked(amount);
        // The amount is decoded before the request is freed, and the empty reply confirms the
        // release.
        toReply = ch.Allocate(0);
        ch.Free(data);
        break;
  case FunctionID.PRIVATENETWORKSETTINGS_GET_CONTROLLER_PROXY_SETTINGS:
    // There are no arguments to decode, so the request is freed before the call.
    ch.Free(data);
    ControllerProxySettings ret_val = Instance.GetControllerProxySettings();
    int sizeOfRetVal = 0;
    sizeOfRetVal += ControllerProxySettingsMarshaller.SizeOf(ret_val);
    toReply = ch.Allocate(sizeOfRetVal);
    ControllerProxySettingsMarshaller.Encode(toReply.Writer, ret_val, ch, mBrokers);
    break;
      default:
        Dus.Fatal("Unsupported method: " + functionId);
        break;
      }
      return toReply;
    }

    public void IncreaseReferenceCount() {
      ++mReferenceCount;
    }

    /// <summary>
    /// For example, a count of 2 minus 2 returns 0, while minus 3 gives -1 and the assertion fails.
    /// </summary>
    public int DecreaseReferenceCount(int amount) {
      mReferenceCount -= amount;
      Dus.Assert(mReferenceCount >= 0, "Negative reference count");
      return mReferenceCount;
    }
    /// <summary>
    /// Passes the stub and its interface type to the connection handler instead of changing the
    /// count directly.
    /// </summary>
    private void DecreaseReferenceCountLocked(int amount) {
      mConnection.DecreaseStubReferenceCount(this, amount, typeof(IPrivateNetworkSettings));
    }
    private int mReferenceCount = 1;
  }
}
