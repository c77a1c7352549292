/*
 * Converts a list of user name strings to an Int32 count followed by each name through the shared
 * string marshaller, and back. Decode must start at the count Encode wrote and then reads exactly
 * that many names.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class UserNamesMarshaller{
        public static int SizeOf(List<string> value)
        {
            const int listSizeSize = sizeof(Int32);

            var size = listSizeSize;

            foreach(var item in value)
            {
                // An empty list sizes to 4, the count prefix alone.
                size += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(item);
            }

            return size;
        }

        public static void Encode(BinaryWriter toSend, List<string> userNames, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // Count and names both come from this copy, so the prefix matches the names written.
            List<string> localUserNames = new List<string>(userNames);

            var size = localUserNames.Count;
            toSend.Write(size);

            foreach (var item in localUserNames)
            {
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item, ch);
            }
        }

        // REQ: ch must not be closed.
        public static List<string> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            var size = data.ReadInt32();
            // Encode never writes a negative count, so one read here is rejected.
            if (size < 0)
            {
                throw new InvalidDataException("Negative list length: " + size);
            }
            var userNames = new List<string>();

            for (int counter = 0; counter < size; ++counter)
            {
                userNames.Add(Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch));
            }

            return userNames;
        }
    }
}
