/*
 * Converts IResourceNotifications references to and from a single Int32 id on the wire. On the
 * server, Encode sends the stub id of a proxy it already holds, and Decode turns a received id
 * into a proxy. On the client, Encode registers the local object as a stub and sends that stub's
 * id, and Decode maps a received id back to the local instance.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
    public static class ResourceNotificationsMarshaller
    {
        /// <summary>
        /// Always 4, because both branches of Encode write exactly one Int32 id.
        /// </summary>
        public static int SizeOf(IResourceNotifications value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, IResourceNotifications resourceNotifications, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            if (ch.IsServer)
            {
                // Precondition on the server: the value must implement IProxy, since its StubId is
                // written directly.
                var proxy = resourceNotifications as Ixvera.Proglibs.Ipc2.IProxy;
                toSend.Write(proxy.StubId);
            }
            else
            {
                // The factory builds a stub through brokers.Cosi when GetOrCreateStub needs a new
                // one for this object.
                IStub stub =
                    ch.GetOrCreateStub(resourceNotifications, typeof(IResourceNotifications), (key, id, handler) =>
                    {
                        return brokers.Cosi.MakeResourceNotificationsStub(key, id, handler, brokers, resourceNotifications);
                    });

                toSend.Write(stub.Id);
            }
        }

        public static IResourceNotifications Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IResourceNotifications r = null;
            int stubId = data.ReadInt32();

            if (ch.IsServer)
            {
                r = ch.GetOrCreateProxy(stubId, (id, handler) =>
                {
                    return brokers.Cosi.MakeResourceNotificationsProxy(id, handler, brokers);
                }) as IResourceNotifications;
            }
            else
            {
                // On the client, the id must name an existing stub;
                // GetResourceNotificationsInstance then returns the object that stub wraps.
                IStub s = ch.GetStub(stubId);
                r = brokers.Cosi.GetResourceNotificationsInstance(s);
            }

            return r;
        }
    }
}
