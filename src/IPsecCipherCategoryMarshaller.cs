/*
 * Encodes an IPsecCipherCategory as a plain Int32 and decodes it by casting the Int32 read back,
 * so each value costs the fixed four bytes SizeOf returns.
 */
using System;
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class IPsecCipherCategoryMarshaller{
        public static int SizeOf(IPsecCipherCategory value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, IPsecCipherCategory value, ConnectionHandler ch)
        {
            toSend.Write((Int32)value);
        }

        public static IPsecCipherCategory Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (IPsecCipherCategory)data.ReadInt32();
        }
    }
}
