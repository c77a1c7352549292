/*
 * Turns a list of Int32 values into a count-prefixed sequence and back: an Int32 holding the
 * number of elements, then each element through the shared int marshaller, in list order. Decode
 * expects the reader to sit on that count and rebuilds the elements in the order they were
 * written.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class IntegerListMarshaller{
        public static int SizeOf(List<Int32> value)
        {
            const int listSizeSize = sizeof(Int32);

            var size = listSizeSize;

            foreach(var item in value)
            {
                // Each element's size comes from the same int marshaller that Encode uses, so
                // SizeOf stays in step with the bytes written.
                size += Ixvera.Proglibs.Ipc2.IntMarshaller.SizeOf(item);
            }

            return size;
        }

        public static void Encode(BinaryWriter toSend, List<Int32> integerList, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            List<Int32> localIntegerList = new List<Int32>(integerList);

            var size = localIntegerList.Count;
            toSend.Write(size);

            foreach (var item in localIntegerList)
            {
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend, item, ch);
            }
        }

        // REQ: ch must not be closed.
        public static List<Int32> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            var size = data.ReadInt32();
            // Encode never writes a negative count, because List.Count is never negative; such a
            // value is rejected here, while zero yields an empty list.
            if (size < 0)
            {
                throw new InvalidDataException("Negative list length: " + size);
            }
            var integerList = new List<Int32>();

            for (int counter = 0; counter < size; ++counter)
            {
                integerList.Add(Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data, ch));
            }

            return integerList;
        }
    }
}
