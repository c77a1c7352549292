/*
 * Marshals INetworkStatusNotifications references as four-byte ids, with the server and client
 * roles swapped compared with the other marshallers. The server writes the StubId of a proxy and
 * turns incoming ids into proxies. The client wraps its own object in a stub and resolves ids to
 * stub instances. An object handed over by the client is therefore reached from the server through
 * a proxy that calls back to it.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;


namespace Ixvera.IFace.Cosi
{
	public static class NetworkStatusNotificationsMarshaller
	{
		public static int SizeOf(INetworkStatusNotifications value)
		{
			return sizeof(int); // stubId parameter
		}

		public static void Encode(BinaryWriter toSend, INetworkStatusNotifications networkStatusNotifications, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			// On the server the value must be a proxy, or the cast yields null and the next line
			// throws.
			if (ch.IsServer)
			{
				IProxy proxy = networkStatusNotifications as IProxy;
				toSend.Write(proxy.StubId);
			}
			else
			{
				IStub stub = ch.GetOrCreateStub(networkStatusNotifications, typeof(INetworkStatusNotifications), (key, id, handler) =>
				{
					return brokers.Cosi.MakeNetworkStatusNotificationsStub(key, id, handler, brokers, networkStatusNotifications);
				});
				toSend.Write(stub.Id);
			}
		}

		public static INetworkStatusNotifications Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			INetworkStatusNotifications networkStatusNotifications = null;
			int id = data.ReadInt32();
			// Ids decoded on the server become proxies, so calls made on the result travel to the
			// client's stub.
			if (ch.IsServer)
			{
				networkStatusNotifications = ch.GetOrCreateProxy(id, (stubId, handler) =>
				{
					return brokers.Cosi.MakeNetworkStatusNotificationsProxy(stubId, handler, brokers);
				}) as INetworkStatusNotifications;
			}
			else
			{
				IStub stub = ch.GetStub(id);
				networkStatusNotifications = brokers.Cosi.GetNetworkStatusNotificationsInstance(stub);
			}
			return networkStatusNotifications;
		}
	}
}
