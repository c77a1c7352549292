/*
 * Server-side dispatcher that wraps one INetworkSettings instance: Receive reads the request
 * written by NetworkSettingsProxy, calls the matching method on Instance and builds the reply
 * stream. Object arguments and results go through the Cosi marshallers, which turn them into stub
 * ids. Reference counts are lowered through the ConnectionHandler when a proxy sends REMOVE_REF.
 */
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;
using System;

namespace Ixvera.IFace.Cosi
{
internal class NetworkSettingsStub: IStub
{
  private readonly byte mModuleId;
  private readonly ConnectionHandler mConnection;
  private readonly IInterfaceBrokers mBrokers;
  /// <summary>
  /// Starts at 1 for the reference that created the stub.
  /// </summary>
  private int mReferenceCount = 1; // Mainly used for C++ interop
  internal NetworkSettingsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, INetworkSettings instance)
  {
    // Fetched once and kept in mModuleId; Receive skips the module byte without comparing it.
    mModuleId = ch.GetModuleId("cosi");
    Key = key;
    Id = id;
    mConnection = ch;
    mBrokers = brokers;
    Instance = instance;
  }

  internal INetworkSettings Instance { get; }
  public int Id { get; }
  public object Key { get; }

  /// <summary>
  /// Returns true for any method id.
  /// </summary>
  public bool LogCall(int methodId)
  {
    return true;
  }

  /// <summary>
  /// The skipped byte is the module id that the proxy writes after the stub id, so the function id
  /// comes next.
  /// </summary>
  public ByteStream Receive(ByteStream data, ConnectionHandler ch)
  {
    ByteStream response = null;

    // We have already read the object id from out of the stream.
    // Thus we need to skip that.
    ByteMarshaller.Decode(data.Reader, ch);

    // Next bytes is the interface function to execute

    Int32 funcId = IntMarshaller.Decode(data.Reader, ch);
      // An id that matches no case falls through to the default branch.
      FunctionID function = (FunctionID)funcId;
      switch(function)
      {
        // The amount is the proxy's whole reference count, read before the request is freed.
        case FunctionID.NETWORKSETTINGS__REMOVE_REF:
        {
          int amount = IntMarshaller.Decode(data.Reader, ch);
          DecreaseReferenceCountLocked(amount);
          // The empty reply lets the proxy's waiting Send return.
          response = ch.Allocate(0);
          ch.Free(data);
          break;
        }

        case FunctionID.NETWORKSETTINGS_GET_NETWORK_ADAPTER:
        {
            // No arguments are needed, so the request is freed before the instance is called.
            ch.Free(data);
                 INetworkAdapter __intermediateResult =
           Instance.GetNetworkAdapter();
            // The reply is sized from the result before allocation; for an object result this is 4
            // bytes, its stub id.
            int responseSize = 0;
            responseSize += NetworkAdapterMarshaller.SizeOf(__intermediateResult);
            response = ch.Allocate(responseSize);
        NetworkAdapterMarshaller.Encode(response.Writer, __intermediateResult, ch, mBrokers);
            break;
        }

        case FunctionID.NETWORKSETTINGS_DEPRECATED_UNTIL_CAW_PHASE_OUT_GET_PROXY_SETTINGS:
        {
            ch.Free(data);
                 IProxySettings __intermediateResult =
           Instance.DeprecatedUntilCawPhaseOutGetProxySettings();
            int responseSize = 0;
            responseSize += ProxySettingsMarshaller.SizeOf(__intermediateResult);
            response = ch.Allocate(responseSize);
        ProxySettingsMarshaller.Encode(response.Writer, __intermediateResult, ch, mBrokers);
            break;
        }

        case FunctionID.NETWORKSETTINGS_REGISTER_PROXY_OBSERVER:
        {
            // Arguments are decoded before ch.Free(data), because the reader belongs to the freed
            // stream.
            IProxySettingsNotifications observer = ProxySettingsNotificationsMarshaller.Decode(data.Reader, ch, mBrokers);
            ch.Free(data);
            Instance.RegisterProxyObserver(observer);
            int responseSize = 0;
            // Void methods still answer with a zero-length stream.
            response = ch.Allocate(responseSize);
            break;
        }

        case FunctionID.NETWORKSETTINGS_GET_PRIMARY_DNS_SUFFIX_SETTINGS:
        {
            ch.Free(data);
                 PrimaryDnsSuffixSettings __intermediateResult =
           Instance.GetPrimaryDnsSuffixSettings();
            int responseSize = 0;
            responseSize += PrimaryDnsSuffixSettingsMarshaller.SizeOf(__intermediateResult);
            response = ch.Allocate(responseSize);
        PrimaryDnsSuffixSettingsMarshaller.Encode(response.Writer, __intermediateResult, ch, mBrokers);
            break;
        }

        case FunctionID.NETWORKSETTINGS_SET_PRIMARY_DNS_SUFFIX_SETTINGS:
        {
            PrimaryDnsSuffixSettings settings = PrimaryDnsSuffixSettingsMarshaller.Decode(data.Reader, ch, mBrokers);
            ch.Free(data);
            Instance.SetPrimaryDnsSuffixSettings(settings);
            int responseSize = 0;
            response = ch.Allocate(responseSize);
            break;
        }

        case FunctionID.NETWORKSETTINGS_GET_HOST_NAME:
        {
            // Read before freeing, like every argument.
            bool includeFullyQualifiedDomainName = BoolMarshaller.Decode(data.Reader, ch);
            ch.Free(data);
                 String __intermediateResult =
           Instance.GetHostName(includeFullyQualifiedDomainName);
            int responseSize = 0;
            responseSize += StringMarshaller.SizeOf(__intermediateResult);
            response = ch.Allocate(responseSize);
        StringMarshaller.Encode(response.Writer, __intermediateResult, ch);
            break;
        }

        case FunctionID.NETWORKSETTINGS_GET_FULLY_QUALIFIED_DOMAIN_NAME:
        {
            ch.Free(data);
                 String __intermediateResult =
           Instance.GetFullyQualifiedDomainName();
            int responseSize = 0;
            responseSize += StringMarshaller.SizeOf(__intermediateResult);
            response = ch.Allocate(responseSize);
        StringMarshaller.Encode(response.Writer, __intermediateResult, ch);
            break;
        }

        case FunctionID.NETWORKSETTINGS_SET_HOST_NAME:
        {
            String hostName = StringMarshaller.Decode(data.Reader, ch);
            ch.Free(data);
            Instance.SetHostName(hostName);
            int responseSize = 0;
            response = ch.Allocate(responseSize);
            break;
        }

        case FunctionID.NETWORKSETTINGS_IS_HTTPS_FORCED:
        {
            ch.Free(data);
                 Boolean __intermediateResult =
           Instance.IsHttpsForced();
            int responseSize = 0;
            responseSize += BoolMarshaller.SizeOf(__intermediateResult);
            response = ch.Allocate(responseSize);
        BoolMarshaller.Encode(response.Writer, __intermediateResult, ch);
            break;
        }

        case FunctionID.NETWORKSETTINGS_IS_HTTPS_ENABLED:
        {
            ch.Free(data);
                 Boolean __intermediateResult =
           Instance.IsHttpsEnabled();
            int responseSize = 0;
            responseSize += BoolMarshaller.SizeOf(__intermediateResult);
            response = ch.Allocate(responseSize);
        BoolMarshaller.Encode(response.Writer, __intermediateResult, ch);
            break;
        }

        default:
          // If Fatal returns, response is still null and that null is returned.
          Dus.Fatal("Unsupported method: " + funcId);
          break;
      }

    return response;
  }

  /// <summary>
  /// No lock is taken here, unlike the proxy's increment.
  /// </summary>
  public void IncreaseReferenceCount()
  {
    mReferenceCount++;
  }

  /// <summary>
  /// Returns the remaining count: 3 minus an amount of 2 gives 1, and the assertion fails if the
  /// result goes below zero.
  /// </summary>
  public int DecreaseReferenceCount(int amount)
  {
    mReferenceCount -= amount;
    Dus.Assert(mReferenceCount >= 0, "Negative reference count");
    return mReferenceCount;
  }

  /// <summary>
  /// Routes the decrease through the connection together with this stub's interface type, rather
  /// than changing the count directly.
  /// </summary>
  private void DecreaseReferenceCountLocked(int amount)
  {
    mConnection.DecreaseStubReferenceCount(this, amount, typeof(INetworkSettings));
  }
}
} // namespace Ixvera.IFace.Cosi
