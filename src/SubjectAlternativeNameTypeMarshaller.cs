/*
 * Writes a SubjectAlternativeNameType as its numeric Int32 value and reads it back with a cast, so
 * every value occupies the four bytes that SizeOf returns.
 */
using System;
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class SubjectAlternativeNameTypeMarshaller{
        public static int SizeOf(SubjectAlternativeNameType value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, SubjectAlternativeNameType value, ConnectionHandler ch)
        {
            toSend.Write((Int32)value);
        }

        public static SubjectAlternativeNameType Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (SubjectAlternativeNameType)data.ReadInt32();
        }
    }
}
