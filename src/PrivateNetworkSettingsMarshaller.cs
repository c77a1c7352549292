/*
 * Converts IPrivateNetworkSettings references to a single int id and back, depending on which side
 * of the connection runs the code. On a client, the value must be a proxy whose StubId is written,
 * and ids that are read become proxies. On a server, the object gets an existing or new stub whose
 * id is written, and ids that are read map back to the local object.
 */
using System.IO;
using Ipc2 = Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi {
  public static class PrivateNetworkSettingsMarshaller {
    /// <summary>
    /// Only an id is sent, so the size is one int for any value.
    /// </summary>
    public static int SizeOf(IPrivateNetworkSettings value) {
      return Ipc2.IntMarshaller.SizeOf(
        0 /* proxy or stub id */
      );
    }

    public static void Encode(BinaryWriter toSend, IPrivateNetworkSettings privateNetworkSettings, Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers) {
      if (!ch.IsServer) {
        Ipc2.IProxy proxy = (Ipc2.IProxy)privateNetworkSettings;
        toSend.Write(proxy.StubId);
        return;
      }
      // The stub is keyed by the object itself, which lets a later encode of the same object find
      // this stub.
      Ipc2.IStub stub = ch.GetOrCreateStub(privateNetworkSettings, typeof(IPrivateNetworkSettings), (key, id, handler) =>
        brokers.Cosi.MakePrivateNetworkSettingsStub(key, id, handler, brokers, privateNetworkSettings));
      toSend.Write(stub.Id);
    }

    public static IPrivateNetworkSettings Decode(BinaryReader data, Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers) {
      IPrivateNetworkSettings ret = null;
      int stubId = data.ReadInt32();
      if (!ch.IsServer) {
        // The as cast gives null if the handler returns an object that is not an
        // IPrivateNetworkSettings.
        ret = ch.GetOrCreateProxy(stubId, 
          (id, handler) => brokers.Cosi.MakePrivateNetworkSettingsProxy(id, handler, brokers)) as IPrivateNetworkSettings;
      } else {
        Ipc2.IStub stub = ch.GetStub(stubId);
        ret = brokers.Cosi.GetPrivateNetworkSettingsInstance(stub);
      }
      return ret;
    }
  }
}
