/*
 * Server-side dispatcher for one IProxySettingsNotifications instance, mirroring
 * NetworkSettingsStub: Receive skips the module byte, reads the function id, decodes any argument,
 * frees the request and then calls the instance.
 */
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;
using System;

namespace Ixvera.IFace.Cosi
{
internal class ProxySettingsNotificationsStub: IStub
{
  private readonly byte mModuleId;
  private readonly ConnectionHandler mConnection;
  private readonly IInterfaceBrokers mBrokers;
  private int mReferenceCount = 1; // Mainly used for C++ interop
  internal ProxySettingsNotificationsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IProxySettingsNotifications instance)
  {
    mModuleId = ch.GetModuleId("cosi");
    Key = key;
    Id = id;
    mConnection = ch;
    mBrokers = brokers;
    Instance = instance;
  }

  internal IProxySettingsNotifications Instance { get; }
  public int Id { get; }
  public object Key { get; }

  public bool LogCall(int methodId)
  {
    return true;
  }

  public ByteStream Receive(ByteStream data, ConnectionHandler ch)
  {
    ByteStream response = null;

    // We have already read the object id from out of the stream.
    // Thus we need to skip that.
    ByteMarshaller.Decode(data.Reader, ch);

    // Next bytes is the interface function to execute

    Int32 funcId = IntMarshaller.Decode(data.Reader, ch);
      FunctionID function = (FunctionID)funcId;
      switch(function)
      {
        // The amount is the releasing proxy's whole reference count; the empty reply lets that
        // proxy's Send return.
        case FunctionID.PROXYSETTINGSNOTIFICATIONS__REMOVE_REF:
        {
          int amount = IntMarshaller.Decode(data.Reader, ch);
          DecreaseReferenceCountLocked(amount);
          response = ch.Allocate(0);
          ch.Free(data);
          break;
        }

        case FunctionID.PROXYSETTINGSNOTIFICATIONS_NOTIFY_PROXY_SETTINGS_UPDATE:
        {
            // The update is decoded before the request is freed, because it is read from the
            // request stream.
            IProxySettings update = ProxySettingsMarshaller.Decode(data.Reader, ch, mBrokers);
            ch.Free(data);
            Instance.NotifyProxySettingsUpdate(update);
            int responseSize = 0;
            response = ch.Allocate(responseSize);
            break;
        }

        // If Fatal returns, a null response is returned.
        default:
          Dus.Fatal("Unsupported method: " + funcId);
          break;
      }

    return response;
  }

  public void IncreaseReferenceCount()
  {
    mReferenceCount++;
  }

  public int DecreaseReferenceCount(int amount)
  {
    mReferenceCount -= amount;
    Dus.Assert(mReferenceCount >= 0, "Negative reference count");
    return mReferenceCount;
  }

  /// <summary>
  /// Passes this stub's interface type so the connection can find the stub.
  /// </summary>
  private void DecreaseReferenceCountLocked(int amount)
  {
    mConnection.DecreaseStubReferenceCount(this, amount, typeof(IProxySettingsNotifications));
  }
}
} // namespace Ixvera.IFace.Cosi
