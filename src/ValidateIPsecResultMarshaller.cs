/*
 * Carries a ValidateIPsecResult as one Int32: Encode casts it to Int32, and Decode casts the four
 * bytes read back to the enum.
 */
using System;
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class ValidateIPsecResultMarshaller{
        public static int SizeOf(ValidateIPsecResult value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, ValidateIPsecResult value, ConnectionHandler ch)
        {
            toSend.Write((Int32)value);
        }

        public static ValidateIPsecResult Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (ValidateIPsecResult)data.ReadInt32();
        }
    }
}
