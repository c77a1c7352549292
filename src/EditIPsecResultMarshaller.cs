/*
 * Sends an EditIPsecResult as its Int32 value and casts the read Int32 back to the enum, using
 * four bytes per value, as SizeOf states.
 */
using System;
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class EditIPsecResultMarshaller{
        public static int SizeOf(EditIPsecResult value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, EditIPsecResult value, ConnectionHandler ch)
        {
            toSend.Write((Int32)value);
        }

        public static EditIPsecResult Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (EditIPsecResult)data.ReadInt32();
        }
    }
}
