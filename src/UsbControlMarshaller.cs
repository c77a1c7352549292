namespace Ixvera.IFace.Cosi
{
    using System.IO;

    using Ixvera.Proglibs.Ipc2;

    /// <summary>
    /// Provides (de)marshalling for the interface UsbControl.
    /// </summary>
    /// <remarks>The interface is defined in the IDL file(s): cosi.idl</remarks>
    public static class UsbControlMarshaller
    {
        /// <summary>
        /// Returns the number of bytes that the given object will occupy when marshalled.
        /// </summary>
        /// <param name="value">The value to be serialized.</param>
        /// <returns>Number of bytes that the value will take up.</returns>
        public static int SizeOf(IUsbControl value)
        {
            // An interface reference travels as one 32-bit stub id, so the size does not depend on
            // the value.
            return sizeof(int);
        }

        /// <summary>
        /// Serialize the given <see cref="IUsbControl"/> object into a byte stream.
        /// </summary>
        /// <param name="toSend">BinaryWriter pointing to the data that should be filled.</param>
        /// <param name="usbControl">The <see cref="IUsbControl"/> that should be serialized.</param>
        /// <param name="ch">Connection that graph of objects to be serialized belongs to.</param>
        /// <param name="brokers">The broker providing communication between client and server.</param>
        public static void Encode(
            BinaryWriter toSend, IUsbControl usbControl, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // A client sends the stub id of its own proxy; this cast assumes the value is a proxy
            // made by this connection.
            if (!ch.IsServer)
            {
                var proxy = usbControl as IProxy;
                toSend.Write(proxy.StubId);
            }
            else
            {
                // The server reuses one stub per instance on this connection, so passing the same
                // object again yields the same id.
                IStub stub = ch.GetOrCreateStub(
                    usbControl,
                    typeof(IUsbControl),
                    (key, id, handler) => brokers.Cosi.MakeUsbControlStub(key, id, handler, brokers, usbControl));
                toSend.Write(stub.Id);
            }
        }

        /// <summary>
        /// Deserializes the next <see cref="IUsbControl"/> from the byte stream.
        /// </summary>
        /// <param name="data">BinaryReader pointing to the data that should be read.</param>
        /// <param name="ch">Connection that graph of objects to be serialized belongs to.</param>
        /// <param name="brokers">The broker providing communication between client and server.</param>
        /// <returns>The deserialized <see cref="IUsbControl"/>.</returns>
        public static IUsbControl Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IUsbControl obj = null;
            // Both sides write exactly one Int32 for an interface, so it is read before branching.
            int stubId = data.ReadInt32();

            if (!ch.IsServer)
            {
                // The client maps the id to a proxy, reusing one it already holds for that id.
                obj = ch.GetOrCreateProxy(stubId, (id, handler) => brokers.Cosi.MakeUsbControlProxy(id, handler, brokers)) as IUsbControl;
            }
            else
            {
                // On the server the id must name a stub it created earlier; the call goes to the
                // object that stub wraps.
                IStub stub = ch.GetStub(stubId);
                obj = brokers.Cosi.GetUsbControlInstance(stub);
            }

            return obj;
        }
    }
}
