/*
 * Turns IServerSession references into a single int on the wire and back. Clients send the stub id
 * held by their proxy, and wrap received ids in proxies made by the "cosi" broker. Servers
 * register the session object as a stub, reusing an existing one if found, and send its id.
 * Received ids are mapped back to the original object.
 */
using System.IO;
using Ipc2 = Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi {
  public static class ServerSessionMarshaller {
    /// <summary>
    /// The size is one int for any value, matching the single int that Encode writes.
    /// </summary>
    public static int SizeOf(IServerSession value) {
      return Ipc2.IntMarshaller.SizeOf(
        0 /* proxy or stub id */
      );
    }

    public static void Encode(BinaryWriter toSend, IServerSession serverSession, Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers) {
      if (!ch.IsServer) {
        // On a client, the session must be a proxy, or this cast throws.
        Ipc2.IProxy proxy = (Ipc2.IProxy)serverSession;
        toSend.Write(proxy.StubId);
        return;
      }
      Ipc2.IStub stub = ch.GetOrCreateStub(serverSession, typeof(IServerSession), (key, id, handler) =>
        brokers.Cosi.MakeServerSessionStub(key, id, handler, brokers, serverSession));
      toSend.Write(stub.Id);
    }

    public static IServerSession Decode(BinaryReader data, Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers) {
      IServerSession ret = null;
      int stubId = data.ReadInt32();
      if (!ch.IsServer) {
        ret = ch.GetOrCreateProxy(stubId, 
          (id, handler) => brokers.Cosi.MakeServerSessionProxy(id, handler, brokers)) as IServerSession;
      } else {
        // On a server, the id is looked up with GetStub, and the broker returns the object behind
        // that stub.
        Ipc2.IStub stub = ch.GetStub(stubId);
        ret = brokers.Cosi.GetServerSessionInstance(stub);
      }
      return ret;
    }
  }
}
