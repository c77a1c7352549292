/*
 * Implements ICos on the client by turning each call into a request on a connection handler. Each
 * request holds the stub id, the module byte and the function id, then the arguments; the reply is
 * decoded into proxies for the returned objects. The proxy also counts the references it
 * represents and returns them in one REMOVE_REF message, sent either by ReleaseReferences or by
 * the finalizer if no explicit release happened. The "cosi" module byte is looked up once at
 * construction and reused in every request.
 */
using System;

using Ipc2 = Ixvera.Proglibs.Ipc2;
using Dus = Ixvera.Proglibs.Dus.Dus;
namespace Ixvera.IFace.Cosi {
  internal class CosProxy : ICos, Ipc2.IProxy {
    public int StubId { get; }

    internal CosProxy(int stubId, Ipc2.ConnectionHandler connectionHandler, IInterfaceBrokers brokers) {
      StubId = stubId;
      mConnectionHandler = connectionHandler;
      mBrokers = brokers;
      mModuleId = mConnectionHandler.GetModuleId("cosi");
    }

    /// <summary>
    /// Exceptions are swallowed because an unhandled exception on the finalizer thread ends the
    /// process. The mDisposed check stops a second release after an explicit one.
    /// </summary>
    ~CosProxy() {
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
    /// mDisposed is set first, so the finalizer skips this even if the send below throws. If the
    /// connection is down, no message is sent, but the proxy is still removed from the handler. For
    /// example, a count raised from 1 to 3 sends 3, and the server subtracts 3 from its stub.
    /// </summary>
    public void ReleaseReferences() {
      mDisposed = true;
      if (mConnectionHandler.IsConnected) {
        Ipc2.ByteStream toSend = mConnectionHandler.Allocate(
          Ipc2.IntMarshaller.SizeOf(StubId) +
          Ipc2.ByteMarshaller.SizeOf(mModuleId) +
          Ipc2.IntMarshaller.SizeOf((int)FunctionID.COS__REMOVE_REF) +
          Ipc2.IntMarshaller.SizeOf(mReferenceCount)
        );
        Ipc2.IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
        Ipc2.ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
        Ipc2.IntMarshaller.Encode(toSend.Writer, (int)FunctionID.COS__REMOVE_REF, mConnectionHandler);
        Ipc2.IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);
        Ipc2.ByteStream data = mConnectionHandler.Send(toSend, true);
        mConnectionHandler.Free(data);
      }
      mConnectionHandler.RemoveProxy(StubId);
    }

    /// <summary>
    /// The lock keeps concurrent increments from being lost. The total is what REMOVE_REF later
    /// reports.
    /// </summary>
    public void IncreaseReferenceCount() {
      lock(this) {
        mReferenceCount++;
      }
    }
    /// <summary>
    /// Connector.Disconnect uses this to find the connection that the proxy belongs to.
    /// </summary>
    public Ipc2.ConnectionHandler GetConnectionHandler() {
      return mConnectionHandler;
    }


  /// <summary>
  /// Sends name as the only argument after the header. The reply holds a reference that
  /// SettingsMarshaller turns into a proxy. A null reply, meaning the connection dropped, fails the
  /// assertion because a return value is required.
  /// </summary>
  public ISettings GetSettingsServer(string name)
  {
    int sizeOfInParams = 0;
    sizeOfInParams += Ipc2.StringMarshaller.SizeOf(name);
    Ipc2.ByteStream toSend = mConnectionHandler.Allocate(
          Ipc2.IntMarshaller.SizeOf(StubId) +
          Ipc2.ByteMarshaller.SizeOf(mModuleId) +
          Ipc2.IntMarshaller.SizeOf((int)FunctionID.COS_GET_SETTINGS_SERVER) +
          sizeOfInParams
    );
    Ipc2.IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
    Ipc2.ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
    Ipc2.IntMarshaller.Encode(toSend.Writer, (int)FunctionID.COS_GET_SETTINGS_SERVER, mConnectionHandler);
    Ipc2.StringMarshaller.Encode(toSend.Writer, name, mConnectionHandler);
    Ipc2.ByteStream received = mConnectionHandler.Send(toSend, true);
    Dus.Assert(received != null, "The connection was lost unexpectedly during method call " +
      "but 'Cos.GetSettingsServer' has a return value or out params!");
    // The result is decoded before Free releases the received buffer that the reader belongs to.
    ISettings ret1 = SettingsMarshaller.Decode(
      received.Reader, mConnectionHandler, mBrokers);
    mConnectionHandler.Free(received);
    GC.KeepAlive(this); // Make sure finilizer is not called when proxy is not referenced anymore
    return ret1;
  }

  /// <summary>
  /// Uses the same request layout with the COS_REGISTER_CLIENT id. ServerSessionMarshaller decodes
  /// the reply into a session proxy on this connection.
  /// </summary>
  public IServerSession RegisterClient(string name)
  {
    int sizeOfInParams = 0;
    sizeOfInParams += Ipc2.StringMarshaller.SizeOf(name);
    Ipc2.ByteStream toSend = mConnectionHandler.Allocate(
          Ipc2.IntMarshaller.SizeOf(StubId) +
          Ipc2.ByteMarshaller.SizeOf(mModuleId) +
          Ipc2.IntMarshaller.SizeOf((int)FunctionID.COS_REGISTER_CLIENT) +
          sizeOfInParams
    );
    Ipc2.IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
    Ipc2.ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
    Ipc2.IntMarshaller.Encode(toSend.Writer, (int)FunctionID.COS_REGISTER_CLIENT, mConnectionHandler);
    Ipc2.StringMarshaller.Encode(toSend.Writer, name, mConnectionHandler);
    Ipc2.ByteStream received = mConnectionHandler.Send(toSend, true);
    Dus.Assert(received != null, "The connection was lost unexpectedly during method call " +
      "but 'Cos.RegisterClient' has a return value or out params!");
    IServerSession ret1 = ServerSessionMarshaller.Decode(
      received.Reader, mConnectionHandler, mBrokers);
    mConnectionHandler.Free(received);
    GC.KeepAlive(this); // Make sure finilizer is not called when proxy is not referenced anymore
    return ret1;
  }

  /// <summary>
  /// Uses the same layout with the COS_REGISTER_RIPUNITS_RESOURCE_PROVIDER id, and clientName is
  /// the only argument.
  /// </summary>
  public IRipunitsResourceProvider RegisterRipunitsResourceProvider(string clientName)
  {
    int sizeOfInParams = 0;
    sizeOfInParams += Ipc2.StringMarshaller.SizeOf(clientName);
    Ipc2.ByteStream toSend = mConnectionHandler.Allocate(
          Ipc2.IntMarshaller.SizeOf(StubId) +
          Ipc2.ByteMarshaller.SizeOf(mModuleId) +
          Ipc2.IntMarshaller.SizeOf((int)FunctionID.COS_REGISTER_RIPUNITS_RESOURCE_PROVIDER) +
          sizeOfInParams
    );
    Ipc2.IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
    Ipc2.ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
    Ipc2.IntMarshaller.Encode(toSend.Writer, (int)FunctionID.COS_REGISTER_RIPUNITS_RESOURCE_PROVIDER, mConnectionHandler);
    Ipc2.StringMarshaller.Encode(toSend.Writer, clientName, mConnectionHandler);
    Ipc2.ByteStream received = mConnectionHandler.Send(toSend, true);
    Dus.Assert(received != null, "The connection was lost unexpectedly during method call " +
      "but 'Cos.RegisterRipunitsResourceProvider' has a return value or out params!");
    IRipunitsResourceProvider ret1 = RipunitsResourceProviderMarshaller.Decode(
      received.Reader, mConnectionHandler, mBrokers);
    mConnectionHandler.Free(received);
    GC.KeepAlive(this); // Make sure finilizer is not called when proxy is not referenced anymore
    return ret1;
  }


    /// <summary>
    /// Set once references have been released, so the finalizer does not send a second REMOVE_REF.
    /// </summary>
    private bool mDisposed = false;
    private Ipc2.ConnectionHandler mConnectionHandler;
    private readonly IInterfaceBrokers mBrokers;
    /// <summary>
    /// The "cosi" module identifier on this connection. It is written as the byte after the stub id
    /// in every request.
    /// </summary>
    private byte mModuleId;
  }
}
