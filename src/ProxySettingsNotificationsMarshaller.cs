namespace Ixvera.IFace.Cosi {
using System.IO;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

public static class ProxySettingsNotificationsMarshaller {

	public static int SizeOf (IProxySettingsNotifications value)
	{
		//in C# all valid object references are written as 4 byte ints, we do not support null
		return sizeof(int);
	}
	/// <summary>
	/// Servers send back the stub id of the proxy they already hold, while clients register the
	/// local object as a stub and send its new id. Both branches assume a non-null value.
	/// </summary>
	public static void Encode (BinaryWriter toSend, IProxySettingsNotifications proxySettingsNotifications, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		if (ch.IsServer)
		{
			IProxy proxy = proxySettingsNotifications as IProxy;
			toSend.Write(proxy.StubId);
		} else
		{
			// GetOrCreateStub keyed on the object reuses an existing stub, so passing the same
			// callback twice yields the same id.
			IStub stub = ch.GetOrCreateStub(key: proxySettingsNotifications, interf: typeof(IProxySettingsNotifications), makeStub: (key, id, handler) => brokers.Cosi.MakeProxySettingsNotificationsStub(key, id, handler, brokers, proxySettingsNotifications));
			toSend.Write(stub.Id);
		}
	}
	public static IProxySettingsNotifications Decode (BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		// in C# we treat all object references as 4 byte int
		IProxySettingsNotifications result = null;
		int objectId = data.ReadInt32();
		// Mirrors Encode: the server wraps the id in a proxy, and the client maps the id back to
		// its own stub's instance.
		if (ch.IsServer)
		{
			result = ch.GetOrCreateProxy(objectId, (stubId, handler) => brokers.Cosi.MakeProxySettingsNotificationsProxy(stubId, handler, brokers)) as IProxySettingsNotifications;
		} else
		{
			IStub stub = ch.GetStub(objectId);
			result = brokers.Cosi.GetProxySettingsNotificationsInstance(stub);
		}
		return result;
	}

} //class ProxySettingsNotificationsMarshaller

} //namespace Ixvera.IFace.Cosi
