/*
 * Carries a certificate configurator across the connection as one Int32 id. The server holds the
 * real objects: Encode registers the instance with a stub and sends its id, and Decode looks the
 * stub up and returns its instance. The client holds proxies: Encode sends the proxy's stub id,
 * and Decode turns a received id into a proxy.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
	public static class CertificateConfiguratorMarshaller 
	{
		public static int SizeOf(ICertificateConfigurator value) 
		{
			// Four bytes because Encode writes exactly one Int32 id on either side.
			return 4;
		}
		public static void Encode(BinaryWriter toSend, ICertificateConfigurator certificateConfigurator, ConnectionHandler ch, IInterfaceBrokers brokers) 
		{
			if (!ch.IsServer) 
			{
				// On the client the value must be a proxy, since its stub id is what gets sent.
				IProxy proxy = certificateConfigurator as IProxy;
				toSend.Write(proxy.StubId);
			}
			else 
			{
				IStub stub = ch.GetOrCreateStub(certificateConfigurator,
					typeof(ICertificateConfigurator), 
					(key, id, handler) => brokers.Cosi.MakeCertificateConfiguratorStub(key, id, handler, brokers, certificateConfigurator));
				toSend.Write(stub.Id);
			}
		}
		public static ICertificateConfigurator Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) 
		{
			ICertificateConfigurator iCertificateConfigurator = null;
			int id = data.ReadInt32();
			if (!ch.IsServer) 
			{
				iCertificateConfigurator = ch.GetOrCreateProxy(id, 
					(stubId , handler) => brokers.Cosi.MakeCertificateConfiguratorProxy(stubId, handler, brokers)) as ICertificateConfigurator;
			}
			else
			{
				IStub stub = ch.GetStub(id);
				iCertificateConfigurator = brokers.Cosi.GetCertificateConfiguratorInstance(stub);
			}
			return iCertificateConfigurator;
		}
	}
}
