using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
    /// <summary>
    /// This marshaller class marshals/unmarshals interface instances.
    /// There is a marshaller for each interface type.  The interface
    /// instance is send by themself over the wire without marshaling.
    /// Instead a reference to the instance is sent (i.e. the stub or
    /// proxy ids).
    /// </summary>
    public static class ServiceObserverMarshaller
    {
        // return the byte size required to marshal an interface instance.
        public static int SizeOf(IServiceObserver value)
        {
            // Only the 4-byte stub id travels on the wire, never the object itself.
            return /* sizeof stub reference */ 4;
        }

        // marshal an interface instance.
        public static void Encode(BinaryWriter toSend, IServiceObserver serviceObserver,
               ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // The server holds a proxy for the client's object and sends back the id of the stub
            // it points to; the cast assumes the value is a proxy.
            if (ch.IsServer)
            {
                var proxy = serviceObserver as IProxy;
                toSend.Write(proxy.StubId);
            }
            else 
            {
                // get cached stub instance or create a new one on demand
                var stub = ch.GetOrCreateStub(serviceObserver, typeof(IServiceObserver),
                   (key, id, handler) => brokers.Cosi.MakeServiceObserverStub(key, id, handler, 
                      brokers, serviceObserver));

                toSend.Write(stub.Id);
            }
        }

        // Unmarshal an interface instance and its sub-instances
        public static IServiceObserver Decode(BinaryReader data,
                ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IServiceObserver serviceObserver = null;
            int stubId = data.ReadInt32();

            // The server turns the id into a proxy, reusing a cached one for the same stub id.
            if (ch.IsServer)
            {
                // get cached proxy instance or create a new one on demand
                serviceObserver = ch.GetOrCreateProxy(stubId, (id, handler) => 
                    brokers.Cosi.MakeServiceObserverProxy(id, handler, brokers)) 
                        as IServiceObserver;
            }
            else
            {
                // look up instance by stub id
                var stub = ch.GetStub(stubId);
                // The client receives ids of its own stubs and maps them back to the local
                // instance.
                serviceObserver = brokers.Cosi.GetServiceObserverInstance(stub);
            }

            return serviceObserver;
        }
    }
}
