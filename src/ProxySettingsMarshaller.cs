/*
 * Moves an IProxySettings reference across the connection as a single 4-byte stub id. On the
 * client side, the proxy's existing id is written, and a received id becomes a proxy. On the
 * server side, the object is registered as a stub to get its id, and a received id is mapped back
 * to the instance.
 */
using System.IO;


namespace Ixvera.IFace.Cosi
{
    public static class ProxySettingsMarshaller
    {

        public static int SizeOf(IProxySettings value)
        {
            // Fixed size, whatever the value.
            return 4;
        }

        public static void Encode(BinaryWriter toSend, IProxySettings proxySettings, Ixvera.Proglibs.Ipc2.ConnectionHandler ch,
            Ixvera.IFace.Cosi.IInterfaceBrokers brokers)
        {
            if (!ch.IsServer)
            {
                var proxy = proxySettings as Ixvera.Proglibs.Ipc2.IProxy;
                // Here the value must be a proxy.
                toSend.Write(proxy.StubId);
            }
            else
            {
                var targetStub = ch.GetOrCreateStub(proxySettings, typeof(IProxySettings), 
                    (key, id, handler) => brokers.Cosi.MakeProxySettingsStub(key, id, handler, brokers, proxySettings));
                toSend.Write(targetStub.Id);
            }
        }

        public static IProxySettings Decode(BinaryReader data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, 
            Ixvera.IFace.Cosi.IInterfaceBrokers brokers)
        {
            Ixvera.IFace.Cosi.IProxySettings result = null;
            int intStubId = data.ReadInt32();
            if (!ch.IsServer)
            {
                result = ch.GetOrCreateProxy(intStubId, 
                    (stubId, handler) => brokers.Cosi.MakeProxySettingsProxy(stubId, handler, brokers)) as IProxySettings;
            }
            else
            {
                var stub = ch.GetStub(intStubId);
                result = brokers.Cosi.GetProxySettingsInstance(stub);
            }
            return result;
        }
    }
}
