/*
 * Serializes a list of DNS server strings as an Int32 element count followed by each string in
 * list order, using the shared string marshaller for every element. SizeOf predicts the encoded
 * length, Encode writes it, and Decode reads the count back and rebuilds a new list of that many
 * strings.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class DnsServerListMarshaller{
        public static int SizeOf(List<string> value)
        {
            // The count prefix is four bytes, so an empty list sizes and encodes to exactly 4.
            const int listSizeSize = sizeof(Int32);

            var size = listSizeSize;

            foreach(var item in value)
            {
                size += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(item);
            }

            return size;
        }

        public static void Encode(BinaryWriter toSend, List<string> dnsServerList, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // Counting and writing from one copy keeps the prefix equal to the number of strings
            // that follow; a null argument throws here, before any byte is written.
            List<string> localDnsServerList = new List<string>(dnsServerList);

            var size = localDnsServerList.Count;
            toSend.Write(size);

            foreach (var item in localDnsServerList)
            {
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item, ch);
            }
        }

        // REQ: ch must not be closed.
        public static List<string> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            var size = data.ReadInt32();
            // Encode writes List.Count, which is never negative, so a negative count is rejected
            // before any string is read.
            if (size < 0)
            {
                throw new InvalidDataException("Negative list length: " + size);
            }
            var dnsServerList = new List<string>();

            for (int counter = 0; counter < size; ++counter)
            {
                dnsServerList.Add(Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch));
            }

            return dnsServerList;
        }
    }
}
