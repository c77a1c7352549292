/*
 * Converts a CertificateChainStatus to and from one four-byte little-endian Int32, so SizeOf
 * returns 4 for every value and Decode reads back exactly what Encode wrote.
 */
using System;
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class CertificateChainStatusMarshaller{
        public static int SizeOf(CertificateChainStatus value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, CertificateChainStatus value, ConnectionHandler ch)
        {
            toSend.Write((Int32)value);
        }

        public static CertificateChainStatus Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (CertificateChainStatus)data.ReadInt32();
        }
    }
}
