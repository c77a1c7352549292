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
    public static class UsbDriveNotificationsMarshaller
    {
        // return the byte size required to marshal an interface instance.
        public static int SizeOf(IUsbDriveNotifications value)
        {
            // Only the 4-byte stub id travels on the wire, never the object itself.
            return /* sizeof stub reference */ 4;
        }

        // marshal an interface instance.
        public static void Encode(BinaryWriter toSend, IUsbDriveNotifications usbDriveNotifications,
               ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // The server side holds a proxy for the client's object, so it sends back the id of
            // the stub that proxy points to; the cast assumes the value really is a proxy.
            if (ch.IsServer)
            {
                var proxy = usbDriveNotifications as IProxy;
                toSend.Write(proxy.StubId);
            }
            else 
            {
                // get cached stub instance or create a new one on demand
                var stub = ch.GetOrCreateStub(usbDriveNotifications, typeof(IUsbDriveNotifications),
                   (key, id, handler) => brokers.Cosi.MakeUsbDriveNotificationsStub(key, id, handler, 
                      brokers, usbDriveNotifications));

                toSend.Write(stub.Id);
            }
        }

        // Unmarshal an interface instance and its sub-instances
        public static IUsbDriveNotifications Decode(BinaryReader data,
                ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IUsbDriveNotifications usbDriveNotifications = null;
            int stubId = data.ReadInt32();

            // The server turns the id into a proxy, reusing a cached one for the same stub id.
            if (ch.IsServer)
            {
                // get cached proxy instance or create a new one on demand
                usbDriveNotifications = ch.GetOrCreateProxy(stubId, (id, handler) => 
                    brokers.Cosi.MakeUsbDriveNotificationsProxy(id, handler, brokers)) 
                        as IUsbDriveNotifications;
            }
            else
            {
                // look up instance by stub id
                var stub = ch.GetStub(stubId);
                // The client receives ids of its own stubs and maps them back to the local
                // instance.
                usbDriveNotifications = brokers.Cosi.GetUsbDriveNotificationsInstance(stub);
            }

            return usbDriveNotifications;
        }
    }
}
