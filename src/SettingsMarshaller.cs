/*
 * Maps an ISettings reference to a four-byte id and back. The client writes the StubId of its
 * proxy and decodes ids into proxies. The server registers the object as a stub and resolves ids
 * to stub instances.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;


namespace Ixvera.IFace.Cosi
{
	public static class SettingsMarshaller
	{
		public static int SizeOf(ISettings value)
		{
			return sizeof(int); // stubId parameter
		}

		public static void Encode(BinaryWriter toSend, ISettings settings, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			if (!ch.IsServer)
			{
				IProxy proxy = settings as IProxy;
				toSend.Write(proxy.StubId);
			}
			else
			{
				// The settings object is the key, and the lambda supplies a new stub when one is
				// needed.
				IStub stub = ch.GetOrCreateStub(settings, typeof(ISettings), (key, id, handler) =>
				{
					return brokers.Cosi.MakeSettingsStub(key, id, handler, brokers, settings);
				});
				toSend.Write(stub.Id);
			}
		}

		public static ISettings Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			ISettings settings = null;
			int id = data.ReadInt32();
			if (!ch.IsServer)
			{
				settings = ch.GetOrCreateProxy(id, (stubId, handler) =>
				{
					return brokers.Cosi.MakeSettingsProxy(stubId, handler, brokers);
				}) as ISettings;
			}
			else
			{
				IStub stub = ch.GetStub(id);
				settings = brokers.Cosi.GetSettingsInstance(stub);
			}
			return settings;
		}
	}
}
