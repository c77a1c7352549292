/*
 * Converts an INetworkSettings reference to and from one int stub id, so the object stays on the
 * server and the client works through a proxy; the server's Encode output is read by the client's
 * Decode, and the client's Encode output by the server's Decode.
 */
using Ixvera.Proglibs.Ipc2;
using System;

namespace Ixvera.IFace.Cosi
{
  public static class NetworkSettingsMarshaller
  {
    public static int SizeOf(INetworkSettings value)
    {
      // The value is ignored because Encode writes a single 4-byte int, the stub id.
      return 4;
    }

    public static void Encode(System.IO.BinaryWriter toSend, INetworkSettings networkSettings, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      // On the client side the value passed must implement IProxy, and its StubId is what the
      // server's Decode looks up with GetStub.
      if(!ch.IsServer)
      {
        IProxy proxy = networkSettings as IProxy;
        toSend.Write(proxy.StubId);
        return;
      }

      // The factory passed here builds a NetworkSettingsStub around the object and is only invoked
      // through GetOrCreateStub.
      IStub stub = ch.GetOrCreateStub(networkSettings, typeof(INetworkSettings), (key, id, handler) =>
        brokers.Cosi.MakeNetworkSettingsStub(key, id, handler, brokers, networkSettings));

      toSend.Write(stub.Id);
    }

    public static INetworkSettings Decode(System.IO.BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      INetworkSettings instance = null;
      int stubId = data.ReadInt32();

      if(!ch.IsServer)
      {
        instance = ch.GetOrCreateProxy(stubId, (stub, handler) =>
          brokers.Cosi.MakeNetworkSettingsProxy(stub, handler, brokers)) as INetworkSettings;
      }
      else
      {
        IStub stubInstance;
        stubInstance = ch.GetStub(stubId);
        instance = brokers.Cosi.GetNetworkSettingsInstance(stubInstance);
      }

      return instance;
    }
  }
} // namespace Ixvera.IFace.Cosi
