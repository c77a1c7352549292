/*
 * Writes and reads an IIPsecNotifications as one Int32 id. When ch.IsServer is set, the value is
 * treated as a proxy and its StubId is sent, and a received id becomes a proxy through
 * GetOrCreateProxy. Otherwise the local object is registered as a stub through the broker's
 * factory, and a received id is resolved back to the instance held by that stub.
 */
namespace Ixvera.IFace.Cosi
{
	using Ixvera.Proglibs.Ipc2;
	using System.IO;

	public static class IPsecNotificationsMarshaller
	{
		public static int SizeOf(IIPsecNotifications value)
		{
			return 4;
		}

		public static void Encode(BinaryWriter toSend, IIPsecNotifications iPsecNotifications, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			if(ch.IsServer)
			{
				IProxy retVal = iPsecNotifications as IProxy;
				toSend.Write(retVal.StubId);
			}
			else
			{
				IStub retVal = ch.GetOrCreateStub(iPsecNotifications, typeof(IIPsecNotifications), (object key, int id, ConnectionHandler handler) => { return brokers.Cosi.MakeIPsecNotificationsStub(key, id, handler, brokers, iPsecNotifications); });
				toSend.Write(retVal.Id);
			}
		}

		public static IIPsecNotifications Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			IIPsecNotifications result = null;
			int stubId = data.ReadInt32();
			if(ch.IsServer)
			{
				result = ch.GetOrCreateProxy(stubId, (int stubId_, ConnectionHandler handler) => { return brokers.Cosi.MakeIPsecNotificationsProxy(stubId_, handler, brokers); }) as IIPsecNotifications;
			}
			else
			{
				IStub iPsecNotificationsStub = ch.GetStub(stubId);
				result = brokers.Cosi.GetIPsecNotificationsInstance(iPsecNotificationsStub);
			}

			return result;
		}
	}
}
