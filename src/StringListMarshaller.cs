/*
 * Serializes a generic list of strings as an Int32 count followed by each string via the shared
 * string marshaller, and rebuilds a new list from that layout. SizeOf predicts the byte count that
 * Encode produces for the same list.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class StringListMarshaller{
        public static int SizeOf(List<string> value)
        {
            const int listSizeSize = sizeof(Int32);

            var size = listSizeSize;

            foreach(var item in value)
            {
                // Each string adds what the string marshaller reports, so SizeOf stays in step
                // with Encode.
                size += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(item);
            }

            return size;
        }

        public static void Encode(BinaryWriter toSend, List<string> stringList, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // A null list throws in this copy constructor before anything is written.
            List<string> localStringList = new List<string>(stringList);

            var size = localStringList.Count;
            toSend.Write(size);

            foreach (var item in localStringList)
            {
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item, ch);
            }
        }

        // REQ: ch must not be closed.
        public static List<string> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            var size = data.ReadInt32();
            // A negative count is rejected, while zero returns an empty list.
            if (size < 0)
            {
                throw new InvalidDataException("Negative list length: " + size);
            }
            var stringList = new List<string>();

            for (int counter = 0; counter < size; ++counter)
            {
                stringList.Add(Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch));
            }

            return stringList;
        }
    }
}
