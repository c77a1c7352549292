using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;
using System;

namespace Ixvera.IFace.Cosi
{
internal class NetworkSettingsProxy: INetworkSettings, IProxy
{
  /// <summary>
  /// Set by ReleaseReferences before anything is sent, so the finalizer skips objects that were
  /// already released.
  /// </summary>
  private bool mDisposed = false;
  private ConnectionHandler mConnectionHandler;

  private readonly IInterfaceBrokers mBrokers;

  /// <summary>
  /// Looked up once for "cosi" and written after the stub id in every request; the stub skips this
  /// byte when it reads the message.
  /// </summary>
  private byte mModuleId;

  public int StubId { get; }
  /// <summary>
  /// Starts at 1 for the creating reference and is sent as the amount to remove, so a proxy
  /// referenced three times releases all three in one message.
  /// </summary>
  private int mReferenceCount = 1;

  internal NetworkSettingsProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
  {
    StubId = stubId;
    mConnectionHandler = connectionHandler;
    mBrokers = brokers;
    // The constructor needs a live ConnectionHandler, because the module id is fetched
    // immediately.
    mModuleId = mConnectionHandler.GetModuleId("cosi");
  }
  /// <summary>
  /// This runs on the finalizer thread only when ReleaseReferences was never called.
  /// </summary>
  ~NetworkSettingsProxy()
  {
    try
    {
        if(!mDisposed)
        {
            ReleaseReferences();
        }
    }
    catch(Exception)
    {
        // Prevents crash in case garbage collector tries to access things that
        // have already been garbage collected by implicitly destructed by the interface.
    }
  }
  /// <summary>
  /// The release message is sent only while connected. RemoveProxy runs in either case, so the
  /// StubId is dropped locally even after disconnection.
  /// </summary>
  public void ReleaseReferences()
  {
    // We need to mark this object as disposed otherwise the destructor will try to release
    // the references once again.
    mDisposed = true;

    // Send the server a message that it doesn't need to keep an instance of this
    // proxy stub anymore.
    // The extra check is needed so it's possible to dispose a proxy even after the connections
    // have been closed.
    if(mConnectionHandler.IsConnected)
    {
      // dummy=false means this one is NOT a dummy sample of the release_ref function in C++
      // and should receive a response.
      ByteStream toSend = mConnectionHandler.Allocate(13);
      // 13 bytes in all: the same 9-byte header used by the method calls, then the 4-byte count
      // written below.
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int)FunctionID.NETWORKSETTINGS__REMOVE_REF, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);
      // The reply is freed without reading anything, since the stub answers REMOVE_REF with a
      // zero-size stream.
      ByteStream response = mConnectionHandler.Send(toSend, true);
      mConnectionHandler.Free(response);
    }
    // NOTE: It might be a little overkill to call this here, considering the whole connection will
    //       be broken if the server isn't responding.
    mConnectionHandler.RemoveProxy(StubId);
  }
  /// <summary>
  /// Increments under a lock on the proxy so concurrent increments are not lost; ReleaseReferences
  /// reads the count without taking this lock.
  /// </summary>
  public void IncreaseReferenceCount()
  {
    lock(this)
    {
      mReferenceCount++;
    }
  }
  /// <summary>
  /// Each call method follows the same order: allocate, write header and arguments, send, assert a
  /// reply when there is a return value, decode, free the reply, then KeepAlive.
  /// </summary>
  public INetworkAdapter GetNetworkAdapter()
  {
      int sendSize = 9; // Function specifier + stub id + module id
      ByteStream toSend = mConnectionHandler.Allocate(sendSize);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int)FunctionID.NETWORKSETTINGS_GET_NETWORK_ADAPTER, mConnectionHandler);

      ByteStream response = mConnectionHandler.Send(toSend, true);
      // A null reply means the connection dropped during the call, which is only tolerated by the
      // void methods.
      Dus.Assert(response != null, "The connection was lost unexpectedly during method call but '" +
                               "NetworkSettings.GetNetworkAdapter" +
                               "' has a return value or out params!");
      // The reply holds only a stub id; NetworkAdapterMarshaller.Decode turns it into a
      // client-side object.
      INetworkAdapter result = NetworkAdapterMarshaller.Decode(response.Reader, mConnectionHandler, mBrokers);
      // Freed only after decoding, because the result is read out of this reply stream.
      mConnectionHandler.Free(response);
    // Keeps this proxy reachable until the reply is handled, so the finalizer cannot release the
    // stub reference while the call is still in flight.
    GC.KeepAlive(this);
    return result;
  }
  public IProxySettings DeprecatedUntilCawPhaseOutGetProxySettings()
  {
      int sendSize = 9; // Function specifier + stub id + module id
      ByteStream toSend = mConnectionHandler.Allocate(sendSize);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int)FunctionID.NETWORKSETTINGS_DEPRECATED_UNTIL_CAW_PHASE_OUT_GET_PROXY_SETTINGS, mConnectionHandler);

      ByteStream response = mConnectionHandler.Send(toSend, true);
      Dus.Assert(response != null, "The connection was lost unexpectedly during method call but '" +
                               "NetworkSettings.DeprecatedUntilCawPhaseOutGetProxySettings" +
                               "' has a return value or out params!");
      IProxySettings result = ProxySettingsMarshaller.Decode(response.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(response);
    GC.KeepAlive(this);
    return result;
  }
  public void RegisterProxyObserver(IProxySettingsNotifications observer)
  {
      int sendSize = 9; // Function specifier + stub id + module id
      // The observer adds its marshaller's size to the 9-byte header.
      sendSize += ProxySettingsNotificationsMarshaller.SizeOf(observer);
      ByteStream toSend = mConnectionHandler.Allocate(sendSize);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int)FunctionID.NETWORKSETTINGS_REGISTER_PROXY_OBSERVER, mConnectionHandler);
        ProxySettingsNotificationsMarshaller.Encode(toSend.Writer, observer, mConnectionHandler, mBrokers);

      ByteStream response = mConnectionHandler.Send(toSend, true);
      // A void call still waits for the stub's empty reply; it is freed without a null check.
      mConnectionHandler.Free(response); // No return value

      // Keeps the observer alive until the send completes, so it is not collected after its id was
      // written but before the server received it.
      GC.KeepAlive(observer);
    GC.KeepAlive(this);
  }
  public PrimaryDnsSuffixSettings GetPrimaryDnsSuffixSettings()
  {
      int sendSize = 9; // Function specifier + stub id + module id
      ByteStream toSend = mConnectionHandler.Allocate(sendSize);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int)FunctionID.NETWORKSETTINGS_GET_PRIMARY_DNS_SUFFIX_SETTINGS, mConnectionHandler);

      ByteStream response = mConnectionHandler.Send(toSend, true);
      Dus.Assert(response != null, "The connection was lost unexpectedly during method call but '" +
                               "NetworkSettings.GetPrimaryDnsSuffixSettings" +
                               "' has a return value or out params!");
      PrimaryDnsSuffixSettings result = PrimaryDnsSuffixSettingsMarshaller.Decode(response.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(response);
    GC.KeepAlive(this);
    return result;
  }
  public void SetPrimaryDnsSuffixSettings(PrimaryDnsSuffixSettings settings)
  {
      int sendSize = 9; // Function specifier + stub id + module id
      // The settings' encoded size is added to the header, so the buffer fits both.
      sendSize += PrimaryDnsSuffixSettingsMarshaller.SizeOf(settings);
      ByteStream toSend = mConnectionHandler.Allocate(sendSize);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int)FunctionID.NETWORKSETTINGS_SET_PRIMARY_DNS_SUFFIX_SETTINGS, mConnectionHandler);
        PrimaryDnsSuffixSettingsMarshaller.Encode(toSend.Writer, settings, mConnectionHandler, mBrokers);

      ByteStream response = mConnectionHandler.Send(toSend, true);
      mConnectionHandler.Free(response); // No return value

    GC.KeepAlive(this);
  }
  public string GetHostName(bool includeFullyQualifiedDomainName)
  {
      int sendSize = 9; // Function specifier + stub id + module id
      // The flag's encoded size is added to the 9-byte header; the stub decodes the flag before
      // freeing the request.
      sendSize += BoolMarshaller.SizeOf(includeFullyQualifiedDomainName);
      ByteStream toSend = mConnectionHandler.Allocate(sendSize);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int)FunctionID.NETWORKSETTINGS_GET_HOST_NAME, mConnectionHandler);
        BoolMarshaller.Encode(toSend.Writer, includeFullyQualifiedDomainName, mConnectionHandler);

      ByteStream response = mConnectionHandler.Send(toSend, true);
      Dus.Assert(response != null, "The connection was lost unexpectedly during method call but '" +
                               "NetworkSettings.GetHostName" +
                               "' has a return value or out params!");
      // Strings are decoded with StringMarshaller, which takes no brokers argument.
      String result = StringMarshaller.Decode(response.Reader, mConnectionHandler);
      mConnectionHandler.Free(response);
    GC.KeepAlive(this);
    return result;
  }
  public string GetFullyQualifiedDomainName()
  {
      int sendSize = 9; // Function specifier + stub id + module id
      ByteStream toSend = mConnectionHandler.Allocate(sendSize);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int)FunctionID.NETWORKSETTINGS_GET_FULLY_QUALIFIED_DOMAIN_NAME, mConnectionHandler);

      ByteStream response = mConnectionHandler.Send(toSend, true);
      Dus.Assert(response != null, "The connection was lost unexpectedly during method call but '" +
                               "NetworkSettings.GetFullyQualifiedDomainName" +
                               "' has a return value or out params!");
      String result = StringMarshaller.Decode(response.Reader, mConnectionHandler);
      mConnectionHandler.Free(response);
    GC.KeepAlive(this);
    return result;
  }
  public void SetHostName(string hostName)
  {
      int sendSize = 9; // Function specifier + stub id + module id
      // The buffer size depends on the string, so hostName is measured before the buffer is
      // allocated.
      sendSize += StringMarshaller.SizeOf(hostName);
      ByteStream toSend = mConnectionHandler.Allocate(sendSize);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int)FunctionID.NETWORKSETTINGS_SET_HOST_NAME, mConnectionHandler);
        StringMarshaller.Encode(toSend.Writer, hostName, mConnectionHandler);

      ByteStream response = mConnectionHandler.Send(toSend, true);
      mConnectionHandler.Free(response); // No return value

    GC.KeepAlive(this);
  }
  public bool IsHttpsForced()
  {
      int sendSize = 9; // Function specifier + stub id + module id
      ByteStream toSend = mConnectionHandler.Allocate(sendSize);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int)FunctionID.NETWORKSETTINGS_IS_HTTPS_FORCED, mConnectionHandler);

      ByteStream response = mConnectionHandler.Send(toSend, true);
      Dus.Assert(response != null, "The connection was lost unexpectedly during method call but '" +
                               "NetworkSettings.IsHttpsForced" +
                               "' has a return value or out params!");
      // Decodes the bool the stub wrote with BoolMarshaller.Encode.
      bool result = BoolMarshaller.Decode(response.Reader, mConnectionHandler);
      mConnectionHandler.Free(response);
    GC.KeepAlive(this);
    return result;
  }
  public bool IsHttpsEnabled()
  {
      int sendSize = 9; // Function specifier + stub id + module id
      ByteStream toSend = mConnectionHandler.Allocate(sendSize);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int)FunctionID.NETWORKSETTINGS_IS_HTTPS_ENABLED, mConnectionHandler);

      ByteStream response = mConnectionHandler.Send(toSend, true);
      Dus.Assert(response != null, "The connection was lost unexpectedly during method call but '" +
                               "NetworkSettings.IsHttpsEnabled" +
                               "' has a return value or out params!");
      // Decodes the bool the stub wrote with BoolMarshaller.Encode for IsHttpsEnabled.
      bool result = BoolMarshaller.Decode(response.Reader, mConnectionHandler);
      mConnectionHandler.Free(response);
    GC.KeepAlive(this);
    return result;
  }
}
} // namespace Ixvera.IFace.Cosi
