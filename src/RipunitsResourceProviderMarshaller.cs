/*
 * Turns IRipunitsResourceProvider references into a single four-byte id on the wire and back. A
 * client writes the StubId of the proxy it holds and maps a received id to a proxy looked up or
 * created through the connection handler. A server registers or reuses a stub for the real object,
 * writes that stub's Id, and maps an incoming id back to the object behind its stub.
 */
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;
using System.IO;

namespace Ixvera.IFace.Cosi
{
    public static class RipunitsResourceProviderMarshaller
    {
        /// <summary>
        /// Always four bytes whatever the value, since only an id is written.
        /// </summary>
        public static int SizeOf(IRipunitsResourceProvider value)
        {
            return sizeof(int);
        }

        public static void Encode(BinaryWriter toSend, IRipunitsResourceProvider ripunitsResourceProvider, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            if (!ch.IsServer)
            {
                IProxy proxy = ripunitsResourceProvider as IProxy;
                toSend.Write(proxy.StubId);
            }
            else
            {
                IStub stub = ch.GetOrCreateStub(ripunitsResourceProvider, typeof(IRipunitsResourceProvider), (key, id, handler) =>
                {
                    return brokers.Cosi.MakeRipunitsResourceProviderStub(key, id, handler, brokers, ripunitsResourceProvider);
                });
                toSend.Write(stub.Id);
            }
        }

        public static IRipunitsResourceProvider Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IRipunitsResourceProvider ripunitsResourceProvider = null;

            int stubId = data.ReadInt32();

            if (!ch.IsServer)
            {
                ripunitsResourceProvider = ch.GetOrCreateProxy(stubId, (s, handler) => brokers.Cosi.MakeRipunitsResourceProviderProxy(s, handler, brokers)) as IRipunitsResourceProvider;
            }
            else
            {
                IStub stub = ch.GetStub(stubId);
                ripunitsResourceProvider = brokers.Cosi.GetRipunitsResourceProviderInstance(stub);
            }

            return ripunitsResourceProvider;
        }
    }
}
