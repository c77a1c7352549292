/*
 * Encodes a list of ResourceUpdate entries as a four-byte count followed by each entry written
 * through ResourceUpdateMarshaller, and decodes them back in the same order. Both directions pass
 * ch and brokers on to the element marshaller.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class ResourceUpdatesMarshaller{
        public static int SizeOf(List<ResourceUpdate> value)
        {
            const int listSizeSize = sizeof(Int32);

            var size = listSizeSize;

            foreach(var item in value)
            {
                // For an empty list the loop adds nothing and SizeOf returns 4, the size of the
                // count alone.
                size += ResourceUpdateMarshaller.SizeOf(item);
            }

            return size;
        }

        public static void Encode(BinaryWriter toSend, List<ResourceUpdate> resourceUpdates, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // The count and the entries both come from this one copy, so they cannot drift apart.
            List<ResourceUpdate> localResourceUpdates = new List<ResourceUpdate>(resourceUpdates);

            var size = localResourceUpdates.Count;
            toSend.Write(size);

            foreach (var item in localResourceUpdates)
            {
                ResourceUpdateMarshaller.Encode(toSend, item, ch, brokers);
            }
        }

        // REQ: ch must not be closed.
        public static List<ResourceUpdate> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // If the stream ends before four bytes are available, ReadInt32 throws
            // EndOfStreamException.
            var size = data.ReadInt32();
            if (size < 0)
            {
                throw new InvalidDataException("Negative list length: " + size);
            }
            var resourceUpdates = new List<ResourceUpdate>();

            for (int counter = 0; counter < size; ++counter)
            {
                resourceUpdates.Add(ResourceUpdateMarshaller.Decode(data, ch, brokers));
            }

            return resourceUpdates;
        }
    }
}
