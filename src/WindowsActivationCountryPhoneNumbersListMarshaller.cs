/*
 * Serializes a list of WindowsActivationCountryPhoneNumbers as an Int32 element count followed by
 * each entry written by WindowsActivationCountryPhoneNumbersMarshaller, with the connection
 * handler and brokers forwarded to it. Decode follows the same layout: it reads the count, rejects
 * a negative value and decodes that many entries in order. SizeOf adds the four-byte count to each
 * entry's reported size.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class WindowsActivationCountryPhoneNumbersListMarshaller{
        public static int SizeOf(List<WindowsActivationCountryPhoneNumbers> value)
        {
            const int listSizeSize = sizeof(Int32);

            var size = listSizeSize;

            foreach(var item in value)
            {
                // For two entries of sizes a and b the result is 4 + a + b; an empty list gives 4.
                size += WindowsActivationCountryPhoneNumbersMarshaller.SizeOf(item);
            }

            return size;
        }

        public static void Encode(BinaryWriter toSend, List<WindowsActivationCountryPhoneNumbers> windowsActivationCountryPhoneNumbersList, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // A null list throws in this copy constructor before any byte is written; otherwise
            // the count and the loop both use this copy, so they agree.
            List<WindowsActivationCountryPhoneNumbers> localWindowsActivationCountryPhoneNumbersList = new List<WindowsActivationCountryPhoneNumbers>(windowsActivationCountryPhoneNumbersList);

            var size = localWindowsActivationCountryPhoneNumbersList.Count;
            toSend.Write(size);

            foreach (var item in localWindowsActivationCountryPhoneNumbersList)
            {
                WindowsActivationCountryPhoneNumbersMarshaller.Encode(toSend, item, ch, brokers);
            }
        }

        // REQ: ch must not be closed.
        public static List<WindowsActivationCountryPhoneNumbers> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            var size = data.ReadInt32();
            // A truncated stream makes ReadInt32 throw EndOfStreamException; a negative count
            // throws InvalidDataException.
            if (size < 0)
            {
                throw new InvalidDataException("Negative list length: " + size);
            }
            var windowsActivationCountryPhoneNumbersList = new List<WindowsActivationCountryPhoneNumbers>();

            for (int counter = 0; counter < size; ++counter)
            {
                windowsActivationCountryPhoneNumbersList.Add(WindowsActivationCountryPhoneNumbersMarshaller.Decode(data, ch, brokers));
            }

            return windowsActivationCountryPhoneNumbersList;
        }
    }
}
