/*
 * Implements IPrivateNetworkSettings on the client. Its one call sends a header of stub id, "cosi"
 * module byte and function id with no arguments, and decodes the reply as ControllerProxySettings.
 * The proxy counts the references it represents and returns them in a single REMOVE_REF request.
 * That request is sent by ReleaseReferences, or by the finalizer when no explicit release
 * happened.
 */
using System;

using Ipc2 = Ixvera.Proglibs.Ipc2;
using Dus = Ixvera.Proglibs.Dus.Dus;
namespace Ixvera.IFace.Cosi {
  internal class PrivateNetworkSettingsProxy : IPrivateNetworkSettings, Ipc2.IProxy {
    public int StubId { get; }

    internal PrivateNetworkSettingsProxy(int stubId, Ipc2.ConnectionHandler connectionHandler, IInterfaceBrokers brokers) {
      StubId = stubId;
      mConnectionHandler = connectionHandler;
      mBrokers = brokers;
      mModuleId = mConnectionHandler.GetModuleId("cosi");
    }

    /// <summary>
    /// Exceptions are swallowed because one escaping the finalizer thread would end the process.
    /// Nothing happens after an explicit release.
    /// </summary>
    ~PrivateNetworkSettingsProxy() {
      try {
        if (!mDisposed) {
          ReleaseReferences();
        }
      } catch (Exception) {
      }
    }

    // Initialized to avoid race when decreasing (setting to 0 then in decrease goes negative) and
    // creating new proxies simultaneously.
    private int mReferenceCount = 1;


    /// <summary>
    /// mDisposed is set before sending, so a failed send still keeps the finalizer from trying
    /// again. No message goes out when the connection is closed, yet the proxy is removed from the
    /// handler in either case.
    /// </summary>
    public void ReleaseReferences() {
      mDisposed = true;
      if (mConnectionHandler.IsConnected) {
        Ipc2.ByteStream toSend = mConnectionHandler.Allocate(
          Ipc2.IntMarshaller.SizeOf(StubId) +
          Ipc2.ByteMarshaller.SizeOf(mModuleId) +
          Ipc2.IntMarshaller.SizeOf((int)FunctionID.PRIVATENETWORKSETTINGS__REMOVE_REF) +
          Ipc2.IntMarshaller.SizeOf(mReferenceCount)
        );
        Ipc2.IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
        Ipc2.ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
        Ipc2.IntMarshaller.Encode(toSend.Writer, (int)FunctionID.PRIVATENETWORKSETTINGS__REMOVE_REF, mConnectionHandler);
        Ipc2.IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);
        Ipc2.ByteStream data = mConnectionHandler.Send(toSend, true);
        mConnectionHandler.Free(data);
      }
      mConnectionHandler.RemoveProxy(StubId);
    }

    /// <summary>
    /// The lock keeps concurrent increments from being lost. The total is the amount REMOVE_REF
    /// reports, for example 2 after one increase from 1.
    /// </summary>
    public void IncreaseReferenceCount() {
      lock(this) {
        mReferenceCount++;
      }
    }

  public ControllerProxySettings GetControllerProxySettings()
  {
    // There are no arguments, so sizeOfInParams stays 0 and the request is only the header.
    int sizeOfInParams = 0;
    Ipc2.ByteStream toSend = mConnectionHandler.Allocate(
          Ipc2.IntMarshaller.SizeOf(StubId) +
          Ipc2.ByteMarshaller.SizeOf(mModuleId) +
          Ipc2.IntMarshaller.SizeOf((int)FunctionID.PRIVATENETWORKSETTINGS_GET_CONTROLLER_PROXY_SETTINGS) +
          sizeOfInParams
    );
    Ipc2.IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
    Ipc2.ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
    Ipc2.IntMarshaller.Encode(toSend.Writer, (int)FunctionID.PRIVATENETWORKSETTINGS_GET_CONTROLLER_PROXY_SETTINGS, mConnectionHandler);
    Ipc2.ByteStream received = mConnectionHandler.Send(toSend, true);
    // A null reply means the connection was lost. The assertion fails because a result is
    // required.
    Dus.Assert(received != null, "The connection was lost unexpectedly during method call " +
      "but 'PrivateNetworkSettings.GetControllerProxySettings' has a return value or out params!");
    ControllerProxySettings ret1 = ControllerProxySettingsMarshaller.Decode(
      received.Reader, mConnectionHandler, mBrokers);
    mConnectionHandler.Free(received);
    GC.KeepAlive(this); // Make sure finilizer is not called when proxy is not referenced anymore
    return ret1;
  }


    private bool mDisposed = false;
    private Ipc2.ConnectionHandler mConnectionHandler;
    private readonly IInterfaceBrokers mBrokers;
    private byte mModuleId;
  }
}
