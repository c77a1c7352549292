/*
 * Carries a certificate notifications observer as one Int32 id, with the roles reversed from the
 * configurator: observers live on the client. The client registers the observer with a stub and
 * sends its id, and Decode there returns the stub's instance. The server sends a proxy's stub id
 * and turns received ids into proxies whose calls go back to the client.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
	public static class CertificateNotificationsMarshaller 
	{
		public static int SizeOf(ICertificateNotifications value) 
		{
			return 4;
		}
		public static void Encode(BinaryWriter toSend, ICertificateNotifications certificateNotifications, ConnectionHandler ch, IInterfaceBrokers brokers) 
		{
			if (ch.IsServer) 
			{
				// On the server the observer must be a proxy, since its stub id is what gets sent.
				IProxy proxy = certificateNotifications as IProxy;
				toSend.Write(proxy.StubId);
			}
			else 
			{
				IStub stub = ch.GetOrCreateStub(certificateNotifications,
					typeof(ICertificateNotifications), 
					(key, id, handler) => brokers.Cosi.MakeCertificateNotificationsStub(key, id, handler, brokers, certificateNotifications));
				toSend.Write(stub.Id);
			}
		}
		public static ICertificateNotifications Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) 
		{
			ICertificateNotifications iCertificateNotifications = null;
			int id = data.ReadInt32();
			if (ch.IsServer) 
			{
				iCertificateNotifications = ch.GetOrCreateProxy(id, 
					(stubId , handler) => brokers.Cosi.MakeCertificateNotificationsProxy(stubId, handler, brokers)) as ICertificateNotifications;
			}
			else
			{
				IStub stub = ch.GetStub(id);
				iCertificateNotifications = brokers.Cosi.GetCertificateNotificationsInstance(stub);
			}
			return iCertificateNotifications;
		}
	}
}
