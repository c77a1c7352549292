/*
 * Converts a Windows activation control to and from a four-byte stub id, in the opposite direction
 * to ReplyHandlerMarshaller. The server owns the real object and registers a stub for it, while
 * the client sends back the stub id of its proxy. Decode builds or reuses a proxy on the client,
 * and on the server it returns the stub's instance.
 */
using System.IO;

using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
public static class WindowsActivationControlMarshaller
{
	public static int SizeOf(IWindowsActivationControl value)
	{
		return 4;
	}

	public static void Encode(BinaryWriter toSend, IWindowsActivationControl windowsActivationControl, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		if (!ch.IsServer)
		{
			var proxy = windowsActivationControl as IProxy;
			toSend.Write(proxy.StubId);
		}
		else
		{
			var stub = ch.GetOrCreateStub(windowsActivationControl,
				typeof(IWindowsActivationControl),
				(key, id, handler) => brokers.Cosi.MakeWindowsActivationControlStub(key, id, handler, brokers, windowsActivationControl));
			toSend.Write(stub.Id);
		}
	}

	public static IWindowsActivationControl Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
	{
		IWindowsActivationControl result = null;

		var stubId = data.ReadInt32();

		if (!ch.IsServer)
		{
			result = ch.GetOrCreateProxy(stubId, (id, handler) => brokers.Cosi.MakeWindowsActivationControlProxy(id, handler, brokers)) as IWindowsActivationControl;
		}
		else
		{
			var stub = ch.GetStub(stubId);
			result = brokers.Cosi.GetWindowsActivationControlInstance(stub);
		}
		return result;
	}
}
}
