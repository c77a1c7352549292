/*
 * Encodes a list of NfcCardTestResult records as an Int32 count followed by each record, handing
 * every element, the connection handler and the brokers to NfcCardTestResultMarshaller. Decode
 * mirrors this order exactly, so a list round-trips with its element order kept.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class NfcCardTestResultListMarshaller{
        public static int SizeOf(List<NfcCardTestResult> value)
        {
            const int listSizeSize = sizeof(Int32);

            var size = listSizeSize;

            foreach(var item in value)
            {
                // The total is 4 plus the sum of the element sizes; for two records of sizes a and
                // b it returns 4 + a + b.
                size += NfcCardTestResultMarshaller.SizeOf(item);
            }

            return size;
        }

        public static void Encode(BinaryWriter toSend, List<NfcCardTestResult> nfcCardTestResultList, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // The copy supplies both the count and the items, so the two cannot disagree.
            List<NfcCardTestResult> localNfcCardTestResultList = new List<NfcCardTestResult>(nfcCardTestResultList);

            var size = localNfcCardTestResultList.Count;
            toSend.Write(size);

            foreach (var item in localNfcCardTestResultList)
            {
                NfcCardTestResultMarshaller.Encode(toSend, item, ch, brokers);
            }
        }

        // REQ: ch must not be closed.
        public static List<NfcCardTestResult> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            var size = data.ReadInt32();
            // A negative count is rejected before any record is decoded.
            if (size < 0)
            {
                throw new InvalidDataException("Negative list length: " + size);
            }
            var nfcCardTestResultList = new List<NfcCardTestResult>();

            for (int counter = 0; counter < size; ++counter)
            {
                nfcCardTestResultList.Add(NfcCardTestResultMarshaller.Decode(data, ch, brokers));
            }

            return nfcCardTestResultList;
        }
    }
}
