/*
 * Turns an INamespaceReservationConfigurator into a four-byte id and back, so the object itself
 * never crosses the connection. On the client the value is a proxy whose StubId is written, and
 * decoded ids become proxies from the handler. On the server the real object is wrapped in a stub
 * through the broker, and an incoming id is resolved to the instance behind an existing stub.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;


namespace Ixvera.IFace.Cosi
{
	public static class NamespaceReservationConfiguratorMarshaller
	{
		public static int SizeOf(INamespaceReservationConfigurator value)
		{
			// The size is fixed at four bytes whatever the value, so the argument is never read.
			return sizeof(int); // stubId parameter
		}

		public static void Encode(BinaryWriter toSend, INamespaceReservationConfigurator namespaceReservationConfigurator, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			if (!ch.IsServer)
			{
				IProxy proxy = namespaceReservationConfigurator as IProxy;
				toSend.Write(proxy.StubId);
			}
			else
			{
				// The object itself is passed as the key, and the lambda builds a new stub when
				// the handler needs one; the stub's Id is what goes on the wire.
				IStub stub = ch.GetOrCreateStub(namespaceReservationConfigurator, typeof(INamespaceReservationConfigurator), (key, id, handler) =>
				{
					return brokers.Cosi.MakeNamespaceReservationConfiguratorStub(key, id, handler, brokers, namespaceReservationConfigurator);
				});
				toSend.Write(stub.Id);
			}
		}

		public static INamespaceReservationConfigurator Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			INamespaceReservationConfigurator namespaceReservationConfigurator = null;
			int id = data.ReadInt32();
			if (!ch.IsServer)
			{
				namespaceReservationConfigurator = ch.GetOrCreateProxy(id, (stubId, handler) =>
				{
					return brokers.Cosi.MakeNamespaceReservationConfiguratorProxy(stubId, handler, brokers);
				}) as INamespaceReservationConfigurator;
			}
			else
			{
				// On the server the id is looked up as an existing stub rather than created, and
				// the broker returns the object that stub wraps.
				IStub stub = ch.GetStub(id);
				namespaceReservationConfigurator = brokers.Cosi.GetNamespaceReservationConfiguratorInstance(stub);
			}
			return namespaceReservationConfigurator;
		}
	}
}
