/*
 * Maps an IValidateIPsecReplyHandler to a 4-byte id and back, and the two sides of the connection
 * use the id differently. Where ch.IsServer is set, ids name remote stubs and are wrapped in
 * proxies; elsewhere, ids name local stubs built around the handler object.
 */
namespace Ixvera.IFace.Cosi
{
	using Ixvera.Proglibs.Ipc2;
	using System.IO;

	public static class ValidateIPsecReplyHandlerMarshaller
	{
		public static int SizeOf(IValidateIPsecReplyHandler value)
		{
			return 4;
		}

		public static void Encode(BinaryWriter toSend, IValidateIPsecReplyHandler validateIPsecReplyHandler, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			if(ch.IsServer)
			{
				IProxy retVal = validateIPsecReplyHandler as IProxy;
				toSend.Write(retVal.StubId);
			}
			else
			{
				IStub retVal = ch.GetOrCreateStub(validateIPsecReplyHandler, typeof(IValidateIPsecReplyHandler), (object key, int id, ConnectionHandler handler) => { return brokers.Cosi.MakeValidateIPsecReplyHandlerStub(key, id, handler, brokers, validateIPsecReplyHandler); });
				toSend.Write(retVal.Id);
			}
		}

		public static IValidateIPsecReplyHandler Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			IValidateIPsecReplyHandler result = null;
			// The id is read before the branch, so both sides consume the same four bytes.
			int stubId = data.ReadInt32();
			if(ch.IsServer)
			{
				result = ch.GetOrCreateProxy(stubId, (int stubId_, ConnectionHandler handler) => { return brokers.Cosi.MakeValidateIPsecReplyHandlerProxy(stubId_, handler, brokers); }) as IValidateIPsecReplyHandler;
			}
			else
			{
				IStub validateIPsecReplyHandlerStub = ch.GetStub(stubId);
				result = brokers.Cosi.GetValidateIPsecReplyHandlerInstance(validateIPsecReplyHandlerStub);
			}

			return result;
		}
	}
}
