/*
 * Stores an IPsecMode on the wire as one Int32 and restores it by a cast, so its size is the
 * constant 4.
 */
using System;
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class IPsecModeMarshaller{
        public static int SizeOf(IPsecMode value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, IPsecMode value, ConnectionHandler ch)
        {
            toSend.Write((Int32)value);
        }

        public static IPsecMode Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (IPsecMode)data.ReadInt32();
        }
    }
}
