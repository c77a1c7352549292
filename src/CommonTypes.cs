/*
 * Converts three enum types to and from a fixed four-byte wire form: each marshaller writes the
 * enum's underlying value as a 32-bit integer with BinaryWriter and reads it back with ReadInt32.
 * SizeOf reports those same four bytes, so the size, encoding and decoding of a value agree.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
    public static class SslProtocolMarshaller
    {
        public static int SizeOf(SslProtocol value)
        {
            // This is constant because Write(int) always emits four bytes, whatever the value.
            return 4;
        }

        public static void Encode(BinaryWriter toSend, SslProtocol value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static SslProtocol Decode(BinaryReader data, ConnectionHandler ch)
        {
            // The cast accepts any 32-bit value, so a number with no named member still decodes
            // without error.
            return (SslProtocol)data.ReadInt32();
        }
    }

    public static class CertificateTypeMarshaller
    {
        public static int SizeOf(CertificateType value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, CertificateType value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static CertificateType Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (CertificateType)data.ReadInt32();
        }
    }

    public static class CertificatePurposeMarshaller
    {
        public static int SizeOf(CertificatePurpose value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, CertificatePurpose value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static CertificatePurpose Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (CertificatePurpose)data.ReadInt32();
        }
    }
}
