/*
 * Writes an IPsecKeyExchange as its numeric Int32 value and reads it back with ReadInt32, giving a
 * fixed four-byte encoding that matches SizeOf.
 */
using System;
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class IPsecKeyExchangeMarshaller{
        public static int SizeOf(IPsecKeyExchange value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, IPsecKeyExchange value, ConnectionHandler ch)
        {
            toSend.Write((Int32)value);
        }

        public static IPsecKeyExchange Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (IPsecKeyExchange)data.ReadInt32();
        }
    }
}
