/*
 * Moves an IPsecAuthentication value across the stream as a single Int32; Decode consumes exactly
 * the four bytes that Encode produced and that SizeOf counts.
 */
using System;
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class IPsecAuthenticationMarshaller{
        public static int SizeOf(IPsecAuthentication value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, IPsecAuthentication value, ConnectionHandler ch)
        {
            toSend.Write((Int32)value);
        }

        public static IPsecAuthentication Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (IPsecAuthentication)data.ReadInt32();
        }
    }
}
