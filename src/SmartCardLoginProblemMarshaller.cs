/*
 * Marshals a SmartCardLoginProblem as one little-endian Int32 in both directions; SizeOf gives the
 * constant 4 because the width never changes.
 */
using System;
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class SmartCardLoginProblemMarshaller{
        public static int SizeOf(SmartCardLoginProblem value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, SmartCardLoginProblem value, ConnectionHandler ch)
        {
            toSend.Write((Int32)value);
        }

        public static SmartCardLoginProblem Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (SmartCardLoginProblem)data.ReadInt32();
        }
    }
}
