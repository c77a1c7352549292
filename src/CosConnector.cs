/*
 * Registers an ICos implementation as the server side of the "cosi" module and connects clients to
 * it, with every static method working through one shared connector instance. The RegisterServer
 * and Connect overloads fill in defaults (no remote access, no host, a fresh InterfaceBrokers) and
 * pass them to the UsingBrokers variants. Both sides list "cosi" and "datetime" as required
 * services. Connecting sends one COS__CONNECT request and gets back the server's ICos reference
 * and its version string, which must match the client's. Disconnect only accepts a proxy returned
 * by Connect.
 */
using System.Collections.Generic;
using Ipc2 = Ixvera.Proglibs.Ipc2;
using Dus = Ixvera.Proglibs.Dus.Dus;

namespace Ixvera.IFace.Cosi {
  public class CosConnector : Ixvera.Proglibs.Ipc2.Connector {
    private const string CLIENT_VERSION = "5.3.0";

    public static void RegisterServer(ICos instance) {
      RegisterServerUsingBrokers(instance, false, new InterfaceBrokers());
    }

    public static void RegisterServer(ICos instance, bool allowRemote) {
      RegisterServerUsingBrokers(instance, allowRemote, new InterfaceBrokers());
    }

    public static void RegisterServerUsingBrokers(ICos instance, IInterfaceBrokers brokers) {
      RegisterServerUsingBrokers(instance, false, brokers);
    }

    public static void RegisterServerUsingBrokers(
      ICos instance, bool allowRemote, IInterfaceBrokers brokers) {
      sInstance.SetProtocolChksum("6212C47BDCAEB00F6F95EB8E0B590CE1");
      List<string> requiredServices = new List<string>();
      requiredServices.Add("cosi");
      requiredServices.Add("datetime");
      // The factory lambda captures both the brokers and the served instance, so every stub made
      // for this registration wraps that same ICos object.
      sInstance.RegisterServerImpl(
        Defines.ModuleName, allowRemote, typeof(ICos), instance,
        (key, id, ch) => brokers.Cosi.MakeCosStub(key, id, ch, brokers, instance), requiredServices
      );
    }

    public static void UnregisterServer() {
      sInstance.UnregisterServerImpl();
    }

    public static ICos Connect() {
      return ConnectUsingBrokers(null, new InterfaceBrokers());
    }

    public static ICos Connect(string host) {
      return ConnectUsingBrokers(host, new InterfaceBrokers());
    }

    public static ICos ConnectUsingBrokers(IInterfaceBrokers brokers) {
      return ConnectUsingBrokers(null, brokers);
    }

    public static ICos ConnectUsingBrokers(string host, IInterfaceBrokers brokers) {
      List<string> requiredServices = new List<string>();
      requiredServices.Add("cosi");
      requiredServices.Add("datetime");
      Ipc2.ConnectionHandler ch = sInstance.ConnectImpl(Defines.ModuleName, host, requiredServices);
      // The request uses the usual header layout of stub id, module byte and function id, but the
      // stub id and module byte are both the literal 0. The three fields are written in the same
      // order their sizes are summed.
      Ipc2.ByteStream toSend = ch.Allocate(
        Ipc2.IntMarshaller.SizeOf(0)
        + Ipc2.ByteMarshaller.SizeOf((byte)0 /* cosi module identifier */)
        + Ipc2.IntMarshaller.SizeOf((int)FunctionID.COS__CONNECT)
      );
      Ipc2.IntMarshaller.Encode(
        toSend.Writer, 0, ch
      );
      Ipc2.ByteMarshaller.Encode(
        toSend.Writer, (byte)0 /* cosi module identifier */, ch
      );
      Ipc2.IntMarshaller.Encode(
        toSend.Writer, (int)FunctionID.COS__CONNECT, ch
      );
      // The reply holds the server's stub id for its ICos object, which is decoded into a proxy,
      // followed by the server version. Both are read before the buffer is freed.
      Ipc2.ByteStream data = ch.Send(toSend, true);
      ICos ret1 = CosMarshaller.Decode(data.Reader, ch, brokers);
      string serverVersion = Ipc2.StringMarshaller.Decode(data.Reader, ch);
      ch.Free(data);
      // The version is checked after decoding, so a proxy already exists when this assertion
      // fails.
      Dus.Assert(serverVersion == CLIENT_VERSION, "Server version differs from client version (" + serverVersion + " != " + CLIENT_VERSION + ")");
      return ret1;
    }

    /// <summary>
    /// The cast throws InvalidCastException for any ICos that is not a CosProxy, such as a local
    /// server instance.
    /// </summary>
    public static void Disconnect(ICos connectorProxy) {
      sInstance.DisconnectImpl(
        ((CosProxy) connectorProxy).GetConnectionHandler()
      );
    }

    /// <summary>
    /// This single instance holds the registration and connection state for every static method
    /// above.
    /// </summary>
    private static CosConnector sInstance = new CosConnector();
  }
}
