/*
 * Writes a CertificateInstallResult as its underlying number cast to Int32 and reads it back the
 * same way; every value takes the same four bytes that SizeOf reports.
 */
using System;
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class CertificateInstallResultMarshaller{
        public static int SizeOf(CertificateInstallResult value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, CertificateInstallResult value, ConnectionHandler ch)
        {
            toSend.Write((Int32)value);
        }

        public static CertificateInstallResult Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (CertificateInstallResult)data.ReadInt32();
        }
    }
}
