/*
 * Carries an install-certificate reply handler as one Int32 id, with the same roles as the
 * notifications marshaller: the handler object lives on the client. The client wraps the handler
 * in a stub keyed by the handler itself and sends the stub id. The server turns that id into a
 * proxy whose calls go back to the client, where Decode maps the id to the stub's instance.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
	public static class InstallCertificateReplyHandlerMarshaller 
	{
		public static int SizeOf(IInstallCertificateReplyHandler value) 
		{
			// Four bytes for the single Int32 id that Encode writes.
			return 4;
		}
		public static void Encode(BinaryWriter toSend, IInstallCertificateReplyHandler installCertificateReplyHandler, ConnectionHandler ch, IInterfaceBrokers brokers) 
		{
			if (ch.IsServer) 
			{
				IProxy proxy = installCertificateReplyHandler as IProxy;
				toSend.Write(proxy.StubId);
			}
			else 
			{
				IStub stub = ch.GetOrCreateStub(installCertificateReplyHandler,
					typeof(IInstallCertificateReplyHandler), 
					(key, id, handler) => brokers.Cosi.MakeInstallCertificateReplyHandlerStub(key, id, handler, brokers, installCertificateReplyHandler));
				toSend.Write(stub.Id);
			}
		}
		public static IInstallCertificateReplyHandler Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) 
		{
			IInstallCertificateReplyHandler iInstallCertificateReplyHandler = null;
			int id = data.ReadInt32();
			if (ch.IsServer) 
			{
				iInstallCertificateReplyHandler = ch.GetOrCreateProxy(id, 
					(stubId , handler) => brokers.Cosi.MakeInstallCertificateReplyHandlerProxy(stubId, handler, brokers)) as IInstallCertificateReplyHandler;
			}
			else
			{
				IStub stub = ch.GetStub(id);
				iInstallCertificateReplyHandler = brokers.Cosi.GetInstallCertificateReplyHandlerInstance(stub);
			}
			return iInstallCertificateReplyHandler;
		}
	}
}
