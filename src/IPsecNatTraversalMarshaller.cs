/*
 * Handles an IPsecNatTraversal value as a four-byte Int32 in both directions; SizeOf returns that
 * fixed width regardless of the value passed.
 */
using System;
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class IPsecNatTraversalMarshaller{
        public static int SizeOf(IPsecNatTraversal value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, IPsecNatTraversal value, ConnectionHandler ch)
        {
            toSend.Write((Int32)value);
        }

        public static IPsecNatTraversal Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (IPsecNatTraversal)data.ReadInt32();
        }
    }
}
