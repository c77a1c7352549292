/*
 * Encodes a list of SmartCardTestResult records as an Int32 count followed by every record written
 * by SmartCardTestResultMarshaller, passing the connection handler and brokers on to it. Decode
 * reads the same count, rejects a negative value and then decodes that many records in order, so
 * the list round-trips unchanged in length and order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class SmartCardTestResultListMarshaller{
        public static int SizeOf(List<SmartCardTestResult> value)
        {
            const int listSizeSize = sizeof(Int32);

            var size = listSizeSize;

            foreach(var item in value)
            {
                // The total is 4 plus each record's size; an empty list gives 4.
                size += SmartCardTestResultMarshaller.SizeOf(item);
            }

            return size;
        }

        public static void Encode(BinaryWriter toSend, List<SmartCardTestResult> smartCardTestResultList, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // Taking the count from this copy keeps it equal to the number of records encoded
            // after it.
            List<SmartCardTestResult> localSmartCardTestResultList = new List<SmartCardTestResult>(smartCardTestResultList);

            var size = localSmartCardTestResultList.Count;
            toSend.Write(size);

            foreach (var item in localSmartCardTestResultList)
            {
                SmartCardTestResultMarshaller.Encode(toSend, item, ch, brokers);
            }
        }

        // REQ: ch must not be closed.
        public static List<SmartCardTestResult> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            var size = data.ReadInt32();
            // A negative count throws InvalidDataException before any record is read.
            if (size < 0)
            {
                throw new InvalidDataException("Negative list length: " + size);
            }
            var smartCardTestResultList = new List<SmartCardTestResult>();

            for (int counter = 0; counter < size; ++counter)
            {
                smartCardTestResultList.Add(SmartCardTestResultMarshaller.Decode(data, ch, brokers));
            }

            return smartCardTestResultList;
        }
    }
}
