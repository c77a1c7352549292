/*
 * Converts an IIntegrityCheck reference to and from a 4-byte id on the wire. On a client it writes
 * the id of the stub its proxy stands for, and turns received ids into proxies. On a server it
 * registers the local object as a stub, and turns received ids back into that object.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
    public static class IntegrityCheckMarshaller
    {
        public static int SizeOf(IIntegrityCheck value)
        {
            // Always 4, the size of the id written, whatever the value.
            return 4;
        }

        public static void Encode(BinaryWriter toSend, IIntegrityCheck integrityCheck, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            if (!ch.IsServer)
            {
                // On the client the reference has to be a proxy; its StubId names the remote
                // object.
                IProxy toEncode = integrityCheck as IProxy;
                toSend.Write(toEncode.StubId);
            }
            else
            {
                // The instance itself is the key, so passing the same object again yields its
                // existing stub and id. The factory runs only when no stub exists yet.
                IStub stub = ch.GetOrCreateStub(integrityCheck, typeof(IIntegrityCheck), (object key, int id, ConnectionHandler handler) =>
                {
                    return brokers.Cosi.MakeIntegrityCheckStub(key, id, handler, brokers, integrityCheck);
                });
                toSend.Write(stub.Id);
            }
        }
        
        public static IIntegrityCheck Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IIntegrityCheck instance = null;

            int id = data.ReadInt32();
            if (!ch.IsServer)
            {
                // Returns the proxy already mapped to this id, or builds one through the broker.
                instance = ch.GetOrCreateProxy(id, (int stubId, ConnectionHandler handler) => 
                {
                    return brokers.Cosi.MakeIntegrityCheckProxy(stubId, handler, brokers);
                }) as IIntegrityCheck;
            }
            else
            {
                IStub stub = ch.GetStub(id);
                // The broker maps the stub back to the local object it wraps.
                instance = brokers.Cosi.GetIntegrityCheckInstance(stub);
            }
            return instance;
        }
    }
}
