/*
 * Converts an INetworkAdapter reference to a 4-byte stub id for the IPC connection, and back
 * again. On the client, Encode writes the id its proxy already holds, and Decode turns a received
 * id into a proxy. On the server, Encode registers the object behind a stub to get its id, and
 * Decode maps an id back through its stub to the instance.
 */
using System.IO;

namespace Ixvera.IFace.Cosi {
public static class NetworkAdapterMarshaller {
    public static int SizeOf(Ixvera.IFace.Cosi.INetworkAdapter value) {
        // Fixed size, matching the single Int32 id that Encode writes.
        return 4;
    }

    public static void Encode(System.IO.BinaryWriter toSend, Ixvera.IFace.Cosi.INetworkAdapter networkAdapter, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, Ixvera.IFace.Cosi.IInterfaceBrokers brokers) {
        if (!ch.IsServer) {
            var proxy = networkAdapter as Ixvera.Proglibs.Ipc2.IProxy;
            toSend.Write(proxy.StubId);
        } else {
            var stub = ch.GetOrCreateStub(networkAdapter, typeof(Ixvera.IFace.Cosi.INetworkAdapter), (key, id, handler) => brokers.Cosi.MakeNetworkAdapterStub(key, id, handler, brokers, networkAdapter));
            toSend.Write(stub.Id);
        }
    }
    public static Ixvera.IFace.Cosi.INetworkAdapter Decode(System.IO.BinaryReader data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, Ixvera.IFace.Cosi.IInterfaceBrokers brokers) {
        Ixvera.IFace.Cosi.INetworkAdapter networkAdapter = null;
        int stubId = data.ReadInt32();
        if (!ch.IsServer) {
            networkAdapter = ch.GetOrCreateProxy(stubId, (id, handler) => brokers.Cosi.MakeNetworkAdapterProxy(id, handler, brokers)) as Ixvera.IFace.Cosi.INetworkAdapter;
        } else {
            var stub = ch.GetStub(stubId);
            networkAdapter = brokers.Cosi.GetNetworkAdapterInstance(stub);
        }
        return networkAdapter;
    }
} // class NetworkAdapterMarshaller
}
