/*
 * Converts an IFirewall reference to and from a four-byte id on the wire. Which side the handler
 * reports as server decides the path. The client writes the StubId of a proxy it already holds and
 * turns incoming ids into proxies. The server registers the object as a stub and maps incoming ids
 * back to that stub's instance.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;


namespace Ixvera.IFace.Cosi
{
	public static class FirewallMarshaller
	{
		public static int SizeOf(IFirewall value)
		{
			return sizeof(int); // stubId parameter
		}

		public static void Encode(BinaryWriter toSend, IFirewall firewall, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			if (!ch.IsServer)
			{
				// The value must be a proxy here, because the as cast yields null for any other
				// IFirewall and the next line then throws.
				IProxy proxy = firewall as IProxy;
				toSend.Write(proxy.StubId);
			}
			else
			{
				IStub stub = ch.GetOrCreateStub(firewall, typeof(IFirewall), (key, id, handler) =>
				{
					return brokers.Cosi.MakeFirewallStub(key, id, handler, brokers, firewall);
				});
				toSend.Write(stub.Id);
			}
		}

		public static IFirewall Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			IFirewall firewall = null;
			int id = data.ReadInt32();
			if (!ch.IsServer)
			{
				firewall = ch.GetOrCreateProxy(id, (stubId, handler) =>
				{
					return brokers.Cosi.MakeFirewallProxy(stubId, handler, brokers);
				}) as IFirewall;
			}
			else
			{
				IStub stub = ch.GetStub(id);
				firewall = brokers.Cosi.GetFirewallInstance(stub);
			}
			return firewall;
		}
	}
}
