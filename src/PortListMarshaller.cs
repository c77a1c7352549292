/*
 * Serializes a list of PortSettings as an Int32 count followed by each entry encoded by
 * PortSettingsMarshaller, with ch and brokers passed through to it. Decode reads the count, checks
 * it and then decodes that many entries in the same order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class PortListMarshaller{
        public static int SizeOf(List<PortSettings> value)
        {
            const int listSizeSize = sizeof(Int32);

            var size = listSizeSize;

            foreach(var item in value)
            {
                // Size per entry comes from PortSettingsMarshaller, so the total here is 4 plus
                // the sum of those sizes.
                size += PortSettingsMarshaller.SizeOf(item);
            }

            return size;
        }

        public static void Encode(BinaryWriter toSend, List<PortSettings> portList, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // Working on a copy means the count written always equals the number of entries
            // encoded after it.
            List<PortSettings> localPortList = new List<PortSettings>(portList);

            var size = localPortList.Count;
            toSend.Write(size);

            foreach (var item in localPortList)
            {
                PortSettingsMarshaller.Encode(toSend, item, ch, brokers);
            }
        }

        // REQ: ch must not be closed.
        public static List<PortSettings> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            var size = data.ReadInt32();
            if (size < 0)
            {
                throw new InvalidDataException("Negative list length: " + size);
            }
            var portList = new List<PortSettings>();

            for (int counter = 0; counter < size; ++counter)
            {
                portList.Add(PortSettingsMarshaller.Decode(data, ch, brokers));
            }

            return portList;
        }
    }
}
