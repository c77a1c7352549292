/*
 * Turns ISecureChannelConfigurator references into a single four-byte id on the wire and back. A
 * client writes the StubId of the proxy it holds and maps a received id to a proxy looked up or
 * created through the connection handler. A server registers or reuses a stub for the real object,
 * writes that stub's Id, and maps an incoming id back to the object behind its stub.
 */
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;
using System.IO;

namespace Ixvera.IFace.Cosi
{
    public static class SecureChannelConfiguratorMarshaller
    {
        public static int SizeOf(ISecureChannelConfigurator value)
        {
            // Always four bytes whatever the value, since only an id is written.
            return sizeof(int);
        }

        public static void Encode(BinaryWriter toSend, ISecureChannelConfigurator secureChannelConfigurator, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            if (!ch.IsServer)
            {
                IProxy proxy = secureChannelConfigurator as IProxy;
                toSend.Write(proxy.StubId);
            }
            else
            {
                IStub stub = ch.GetOrCreateStub(secureChannelConfigurator, typeof(ISecureChannelConfigurator), (key, id, handler) =>
                {
                    return brokers.Cosi.MakeSecureChannelConfiguratorStub(key, id, handler, brokers, secureChannelConfigurator);
                });
                toSend.Write(stub.Id);
            }
        }

        public static ISecureChannelConfigurator Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            ISecureChannelConfigurator secureChannelConfigurator = null;

            int stubId = data.ReadInt32();

            if (!ch.IsServer)
            {
                secureChannelConfigurator = ch.GetOrCreateProxy(stubId, (s, handler) => brokers.Cosi.MakeSecureChannelConfiguratorProxy(s, handler, brokers)) as ISecureChannelConfigurator;
            }
            else
            {
                IStub stub = ch.GetStub(stubId);
                secureChannelConfigurator = brokers.Cosi.GetSecureChannelConfiguratorInstance(stub);
            }

            return secureChannelConfigurator;
        }
    }
}
