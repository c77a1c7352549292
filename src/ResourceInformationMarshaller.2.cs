namespace Ixvera.IFace.Cosi
{
    using System.IO;

    using Ixvera.Proglibs.Ipc2;

    /// <summary>
    /// Provides (de)marshalling for the interface ResourceInformation.
    /// </summary>
    /// <remarks>The interface is defined in the IDL file(s): cosi.idl</remarks>
    public static class ResourceInformationMarshaller
    {
        /// <summary>
        /// Returns the number of bytes that the given object will occupy when marshalled.
        /// </summary>
        /// <param name="value">The value to be serialized.</param>
        /// <returns>Number of bytes that the value will take up.</returns>
        public static int SizeOf(IResourceInformation value)
        {
            // An interface reference travels as a single 32-bit stub id, never as the object's
            // data, so the size does not depend on the value.
            return sizeof(int);
        }

        /// <summary>
        /// Serialize the given <see cref="IResourceInformation"/> object into a byte stream.
        /// </summary>
        /// <param name="toSend">BinaryWriter pointing to the data that should be filled.</param>
        /// <param name="resourceInformation">The <see cref="IResourceInformation"/> that should be serialized.</param>
        /// <param name="ch">Connection that graph of objects to be serialized belongs to.</param>
        /// <param name="brokers">The broker providing communication between client and server.</param>
        public static void Encode(
            BinaryWriter toSend, IResourceInformation resourceInformation, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // A client only holds proxies, so it sends back the id of the server-side stub its
            // proxy stands for; this cast assumes the value is a proxy made by this connection.
            if (!ch.IsServer)
            {
                var proxy = resourceInformation as IProxy;
                toSend.Write(proxy.StubId);
            }
            else
            {
                // On the server the same instance should map to one stub per connection, so
                // passing it again reuses that stub's id rather than making a new one.
                IStub stub = ch.GetOrCreateStub(
                    resourceInformation,
                    typeof(IResourceInformation),
                    (key, id, handler) => brokers.Cosi.MakeResourceInformationStub(key, id, handler, brokers, resourceInformation));
                toSend.Write(stub.Id);
            }
        }

        /// <summary>
        /// Deserializes the next <see cref="IResourceInformation"/> from the byte stream.
        /// </summary>
        /// <param name="data">BinaryReader pointing to the data that should be read.</param>
        /// <param name="ch">Connection that graph of objects to be serialized belongs to.</param>
        /// <param name="brokers">The broker providing communication between client and server.</param>
        /// <returns>The deserialized <see cref="IResourceInformation"/>.</returns>
        public static IResourceInformation Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IResourceInformation obj = null;
            // The id is read before branching because both sides write exactly one Int32 for an
            // interface.
            int stubId = data.ReadInt32();

            if (!ch.IsServer)
            {
                // The client turns the id into a proxy, reusing one it already holds for that id,
                // so repeated replies do not multiply proxies.
                obj = ch.GetOrCreateProxy(stubId, (id, handler) => brokers.Cosi.MakeResourceInformationProxy(id, handler, brokers)) as IResourceInformation;
            }
            else
            {
                // On the server the id names a stub it created earlier, and the call is made on
                // the object that stub wraps.
                IStub stub = ch.GetStub(stubId);
                obj = brokers.Cosi.GetResourceInformationInstance(stub);
            }

            return obj;
        }
    }
}
