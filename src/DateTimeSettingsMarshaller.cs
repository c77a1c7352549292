using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;
using System.IO;

namespace Ixvera.IFace.Cosi
{
    public static class DateTimeSettingsMarshaller
    {
        /// <summary>
        /// Interface values travel as a 4-byte stub id, whatever the object holds.
        /// </summary>
        public static int SizeOf(IDateTimeSettings value)
        {
            // Only need space for a stub or proxy identifier
            return sizeof(int);
        }

        public static void Encode(BinaryWriter toSend, IDateTimeSettings dateTimeSettings, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // On the client, the object must already be a proxy. Its StubId points the server back
            // to the server-side original.
            if (!ch.IsServer)
            {
                // We're the client and need a remote instance in the host process
                // Inform the host process about new instance
                IProxy proxy = dateTimeSettings as IProxy;
                toSend.Write(proxy.StubId);
            }
            else
            {
                // We're the server and want to expose an object which resides on the host side
                // to the client. Create a stub for this specific instance.
                IStub stub = ch.GetOrCreateStub(dateTimeSettings, typeof(IDateTimeSettings), (key, id, handler) => brokers.Cosi.MakeDateTimeSettingsStub(key, id, handler, brokers, dateTimeSettings));
                toSend.Write(stub.Id);
            }
        }

        public static IDateTimeSettings Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IDateTimeSettings result = null;
            int id = data.ReadInt32();
            if (!ch.IsServer)
            {
                // We're on the client and need a handle to a created object on the server
                result = ch.GetOrCreateProxy(id, (stubId, handler) => brokers.Cosi.MakeDateTimeSettingsProxy(stubId, handler, brokers)) as IDateTimeSettings;
            }
            else
            {
                // We're on the server and need a handle to retain the object from the client
                IStub stub = ch.GetStub(id);
                result = brokers.Cosi.GetDateTimeSettingsInstance(stub);
            }

            return result;
        }
    }
}
