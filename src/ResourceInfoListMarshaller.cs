/*
 * Writes a list of ResourceInfo as an Int32 count and then each element via
 * ResourceInfoMarshaller, forwarding the connection handler and brokers; Decode reverses the same
 * layout. SizeOf adds the four-byte count to the sizes ResourceInfoMarshaller reports.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class ResourceInfoListMarshaller{
        public static int SizeOf(List<ResourceInfo> value)
        {
            const int listSizeSize = sizeof(Int32);

            var size = listSizeSize;

            foreach(var item in value)
            {
                size += ResourceInfoMarshaller.SizeOf(item);
            }

            return size;
        }

        public static void Encode(BinaryWriter toSend, List<ResourceInfo> resourceInfoList, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // A null list throws in this copy constructor, so nothing reaches the stream;
            // otherwise the count and the loop both use this copy.
            List<ResourceInfo> localResourceInfoList = new List<ResourceInfo>(resourceInfoList);

            var size = localResourceInfoList.Count;
            toSend.Write(size);

            foreach (var item in localResourceInfoList)
            {
                ResourceInfoMarshaller.Encode(toSend, item, ch, brokers);
            }
        }

        // REQ: ch must not be closed.
        public static List<ResourceInfo> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            var size = data.ReadInt32();
            // Zero gives an empty list; a negative count throws InvalidDataException before any
            // element is read.
            if (size < 0)
            {
                throw new InvalidDataException("Negative list length: " + size);
            }
            var resourceInfoList = new List<ResourceInfo>();

            for (int counter = 0; counter < size; ++counter)
            {
                resourceInfoList.Add(ResourceInfoMarshaller.Decode(data, ch, brokers));
            }

            return resourceInfoList;
        }
    }
}
