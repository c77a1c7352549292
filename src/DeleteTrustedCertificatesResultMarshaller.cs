/*
 * Carries a DeleteTrustedCertificatesResult over a binary stream as one Int32, so the encoded size
 * does not depend on the value and SizeOf can return the constant 4.
 */
using System;
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class DeleteTrustedCertificatesResultMarshaller{
        public static int SizeOf(DeleteTrustedCertificatesResult value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, DeleteTrustedCertificatesResult value, ConnectionHandler ch)
        {
            toSend.Write((Int32)value);
        }

        public static DeleteTrustedCertificatesResult Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (DeleteTrustedCertificatesResult)data.ReadInt32();
        }
    }
}
