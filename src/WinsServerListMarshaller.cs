/*
 * Encodes a list of WINS server strings as an Int32 count followed by each string via the shared
 * string marshaller, and decodes that layout back into a new list. SizeOf returns the same byte
 * count Encode writes: the four-byte prefix plus each string's size.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class WinsServerListMarshaller{
        public static int SizeOf(List<string> value)
        {
            const int listSizeSize = sizeof(Int32);

            var size = listSizeSize;

            foreach(var item in value)
            {
                // For an empty list the loop adds nothing and the result is 4.
                size += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(item);
            }

            return size;
        }

        public static void Encode(BinaryWriter toSend, List<string> winsServerList, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // Counting and writing from one copy keeps the prefix equal to the number of strings
            // that follow.
            List<string> localWinsServerList = new List<string>(winsServerList);

            var size = localWinsServerList.Count;
            toSend.Write(size);

            foreach (var item in localWinsServerList)
            {
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item, ch);
            }
        }

        // REQ: ch must not be closed.
        public static List<string> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            var size = data.ReadInt32();
            // A negative count is rejected before any string is read; zero gives an empty list.
            if (size < 0)
            {
                throw new InvalidDataException("Negative list length: " + size);
            }
            var winsServerList = new List<string>();

            for (int counter = 0; counter < size; ++counter)
            {
                winsServerList.Add(Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch));
            }

            return winsServerList;
        }
    }
}
