/*
 * Converts an IEditIPsecReplyHandler to and from a single 32-bit id on the wire, choosing by
 * ch.IsServer. When IsServer is set, the handler is treated as a proxy and its StubId is written,
 * and a received id is turned into a proxy. Otherwise the local handler is registered as a stub
 * and its Id is written, and a received id is resolved back to the instance behind that stub.
 */
namespace Ixvera.IFace.Cosi
{
	using Ixvera.Proglibs.Ipc2;
	using System.IO;

	public static class EditIPsecReplyHandlerMarshaller
	{
		/// <summary>
		/// The size ignores the value, because Encode always writes exactly one Int32.
		/// </summary>
		public static int SizeOf(IEditIPsecReplyHandler value)
		{
			return 4;
		}

		public static void Encode(BinaryWriter toSend, IEditIPsecReplyHandler editIPsecReplyHandler, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			if(ch.IsServer)
			{
				IProxy retVal = editIPsecReplyHandler as IProxy;
				toSend.Write(retVal.StubId);
			}
			else
			{
				IStub retVal = ch.GetOrCreateStub(editIPsecReplyHandler, typeof(IEditIPsecReplyHandler), (object key, int id, ConnectionHandler handler) => { return brokers.Cosi.MakeEditIPsecReplyHandlerStub(key, id, handler, brokers, editIPsecReplyHandler); });
				toSend.Write(retVal.Id);
			}
		}

		public static IEditIPsecReplyHandler Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			IEditIPsecReplyHandler result = null;
			int stubId = data.ReadInt32();
			if(ch.IsServer)
			{
				result = ch.GetOrCreateProxy(stubId, (int stubId_, ConnectionHandler handler) => { return brokers.Cosi.MakeEditIPsecReplyHandlerProxy(stubId_, handler, brokers); }) as IEditIPsecReplyHandler;
			}
			else
			{
				IStub editIPsecReplyHandlerStub = ch.GetStub(stubId);
				result = brokers.Cosi.GetEditIPsecReplyHandlerInstance(editIPsecReplyHandlerStub);
			}

			return result;
		}
	}
}
