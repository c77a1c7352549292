/*
 * Sends a SigningAlgorithm as its Int32 value and restores it by casting the Int32 read back, a
 * fixed four-byte encoding matching SizeOf.
 */
using System;
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class SigningAlgorithmMarshaller{
        public static int SizeOf(SigningAlgorithm value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, SigningAlgorithm value, ConnectionHandler ch)
        {
            toSend.Write((Int32)value);
        }

        public static SigningAlgorithm Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (SigningAlgorithm)data.ReadInt32();
        }
    }
}
