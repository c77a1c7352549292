namespace Ixvera.IFace.Cosi
{
    using System.IO;

    using Ixvera.Proglibs.Ipc2;

    /// <summary>
    /// Provides (de)marshalling for the interface ServiceControl.
    /// </summary>
    /// <remarks>The interface is defined in the IDL file(s): cosi.idl</remarks>
    public static class ServiceControlMarshaller
    {
        /// <summary>
        /// Returns the number of bytes that the given object will occupy when marshalled.
        /// </summary>
        /// <param name="value">The value to be serialized.</param>
        /// <returns>Number of bytes that the value will take up.</returns>
        public static int SizeOf(IServiceControl value)
        {
            // An interface reference travels as one 32-bit stub id, so the size does not depend on
            // the value.
            return sizeof(int);
        }

        /// <summary>
        /// Serialize the given <see cref="IServiceControl"/> object into a byte stream.
        /// </summary>
        /// <param name="toSend">BinaryWriter pointing to the data that should be filled.</param>
        /// <param name="serviceControl">The <see cref="IServiceControl"/> that should be serialized.</param>
        /// <param name="ch">Connection that graph of objects to be serialized belongs to.</param>
        /// <param name="brokers">The broker providing communication between client and server.</param>
        public static void Encode(
            BinaryWriter toSend, IServiceControl serviceControl, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // A client sends back its proxy's stub id; the cast assumes a proxy made by this
            // connection.
            if (!ch.IsServer)
            {
                var proxy = serviceControl as IProxy;
                toSend.Write(proxy.StubId);
            }
            else
            {
                // The server reuses one stub per instance on this connection, so the same object
                // always gets the same id.
                IStub stub = ch.GetOrCreateStub(
                    serviceControl,
                    typeof(IServiceControl),
                    (key, id, handler) => brokers.Cosi.MakeServiceControlStub(key, id, handler, brokers, serviceControl));
                toSend.Write(stub.Id);
            }
        }

        /// <summary>
        /// Deserializes the next <see cref="IServiceControl"/> from the byte stream.
        /// </summary>
        /// <param name="data">BinaryReader pointing to the data that should be read.</param>
        /// <param name="ch">Connection that graph of objects to be serialized belongs to.</param>
        /// <param name="brokers">The broker providing communication between client and server.</param>
        /// <returns>The deserialized <see cref="IServiceControl"/>.</returns>
        public static IServiceControl Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IServiceControl obj = null;
            // Both sides write one Int32 for an interface, so it is read before branching.
            int stubId = data.ReadInt32();

            if (!ch.IsServer)
            {
                // The client maps the id to a proxy, reusing an existing one for that id.
                obj = ch.GetOrCreateProxy(stubId, (id, handler) => brokers.Cosi.MakeServiceControlProxy(id, handler, brokers)) as IServiceControl;
            }
            else
            {
                // On the server the id names an earlier stub; the call goes to the object it
                // wraps.
                IStub stub = ch.GetStub(stubId);
                obj = brokers.Cosi.GetServiceControlInstance(stub);
            }

            return obj;
        }
    }
}
