/*
 * Converts ICos references to and from a single int on the wire. A client writes the stub id its
 * proxy already holds and turns ids it reads into proxies. A server writes the id of a stub it
 * finds or creates for the object, and maps ids it reads back to the local instance.
 */
using System.IO;
using Ipc2 = Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi {
  public static class CosMarshaller {
    /// <summary>
    /// The size is one int for any value, because only an id is sent.
    /// </summary>
    public static int SizeOf(ICos value) {
      return Ipc2.IntMarshaller.SizeOf(
        0 /* proxy or stub id */
      );
    }

    public static void Encode(BinaryWriter toSend, ICos cos, Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers) {
      if (!ch.IsServer) {
        // On a client the value must be a proxy, or this cast throws.
        Ipc2.IProxy proxy = (Ipc2.IProxy)cos;
        toSend.Write(proxy.StubId);
        return;
      }
      Ipc2.IStub stub = ch.GetOrCreateStub(cos, typeof(ICos), (key, id, handler) =>
        brokers.Cosi.MakeCosStub(key, id, handler, brokers, cos));
      toSend.Write(stub.Id);
    }

    public static ICos Decode(BinaryReader data, Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers) {
      ICos ret = null;
      int stubId = data.ReadInt32();
      if (!ch.IsServer) {
        ret = ch.GetOrCreateProxy(stubId, 
          (id, handler) => brokers.Cosi.MakeCosProxy(id, handler, brokers)) as ICos;
      } else {
        Ipc2.IStub stub = ch.GetStub(stubId);
        ret = brokers.Cosi.GetCosInstance(stub);
      }
      return ret;
    }
  }
}
