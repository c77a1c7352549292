/*
 * Writes a list of ShareAttributes as a four-byte count followed by each entry through
 * ShareAttributesMarshaller, with ch and brokers forwarded, and reads it back in the same order.
 * SizeOf sums the count prefix with each entry's reported size.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class ShareListMarshaller{
        public static int SizeOf(List<ShareAttributes> value)
        {
            const int listSizeSize = sizeof(Int32);

            var size = listSizeSize;

            foreach(var item in value)
            {
                // For one entry of size s the total is 4 + s.
                size += ShareAttributesMarshaller.SizeOf(item);
            }

            return size;
        }

        public static void Encode(BinaryWriter toSend, List<ShareAttributes> shareList, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // A null list throws here before any byte is written; otherwise the count and the loop
            // use this copy.
            List<ShareAttributes> localShareList = new List<ShareAttributes>(shareList);

            var size = localShareList.Count;
            toSend.Write(size);

            foreach (var item in localShareList)
            {
                ShareAttributesMarshaller.Encode(toSend, item, ch, brokers);
            }
        }

        // REQ: ch must not be closed.
        public static List<ShareAttributes> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            var size = data.ReadInt32();
            // Zero decodes to an empty list and a negative count throws InvalidDataException.
            if (size < 0)
            {
                throw new InvalidDataException("Negative list length: " + size);
            }
            var shareList = new List<ShareAttributes>();

            for (int counter = 0; counter < size; ++counter)
            {
                shareList.Add(ShareAttributesMarshaller.Decode(data, ch, brokers));
            }

            return shareList;
        }
    }
}
