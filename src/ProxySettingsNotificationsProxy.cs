using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;
using System;

namespace Ixvera.IFace.Cosi
{
internal class ProxySettingsNotificationsProxy: IProxySettingsNotifications, IProxy
{
  private bool mDisposed = false;
  private ConnectionHandler mConnectionHandler;

  private readonly IInterfaceBrokers mBrokers;

  private byte mModuleId;

  public int StubId { get; }
  /// <summary>
  /// Starts at one for the reference held at creation; the whole count is returned to the stub in a
  /// single remove-ref message.
  /// </summary>
  private int mReferenceCount = 1;

  internal ProxySettingsNotificationsProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
  {
    StubId = stubId;
    mConnectionHandler = connectionHandler;
    mBrokers = brokers;
    // The module id is resolved once here so every outgoing frame can carry it without another
    // lookup.
    mModuleId = mConnectionHandler.GetModuleId("cosi");
  }
  /// <summary>
  /// The finalizer releases the remote reference only if ReleaseReferences was never called, so the
  /// count is not returned twice.
  /// </summary>
  ~ProxySettingsNotificationsProxy()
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
      // The 13 bytes are the stub id (4), module id (1), function id (4) and reference count (4).
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int)FunctionID.PROXYSETTINGSNOTIFICATIONS__REMOVE_REF, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);
      ByteStream response = mConnectionHandler.Send(toSend, true);
      mConnectionHandler.Free(response);
    }
    // NOTE: It might be a little overkill to call this here, considering the whole connection will
    //       be broken if the server isn't responding.
    mConnectionHandler.RemoveProxy(StubId);
  }
  /// <summary>
  /// The lock guards the count because proxies may be handed out from several threads while one
  /// instance is shared.
  /// </summary>
  public void IncreaseReferenceCount()
  {
    lock(this)
    {
      mReferenceCount++;
    }
  }
  public void NotifyProxySettingsUpdate(IProxySettings update)
  {
      // The 9 bytes are the stub id (4), module id (1) and function id (4); argument sizes are
      // added after this.
      int sendSize = 9; // Function specifier + stub id + module id
      sendSize += ProxySettingsMarshaller.SizeOf(update);
      ByteStream toSend = mConnectionHandler.Allocate(sendSize);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int)FunctionID.PROXYSETTINGSNOTIFICATIONS_NOTIFY_PROXY_SETTINGS_UPDATE, mConnectionHandler);
        ProxySettingsMarshaller.Encode(toSend.Writer, update, mConnectionHandler, mBrokers);

      // Send blocks for a response even without a return value, so the call completes only after
      // the server has run it.
      ByteStream response = mConnectionHandler.Send(toSend, true);
      mConnectionHandler.Free(response); // No return value

      // Both objects are kept alive until the reply is in, so a finalizer cannot release the
      // remote reference mid-call.
      GC.KeepAlive(update);
    GC.KeepAlive(this);
  }
}
} // namespace Ixvera.IFace.Cosi
