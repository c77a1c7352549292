/*
 * Encodes one list of setting value strings as an Int32 count followed by each string via the
 * shared string marshaller, and decodes that layout back. SettingValuesListMarshaller uses these
 * methods for each of its inner lists, so this format is also the inner format there.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class SettingValuesMarshaller{
        public static int SizeOf(List<string> value)
        {
            const int listSizeSize = sizeof(Int32);

            var size = listSizeSize;

            foreach(var item in value)
            {
                // For an empty list SizeOf is 4; each string adds what the string marshaller
                // reports for it.
                size += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(item);
            }

            return size;
        }

        public static void Encode(BinaryWriter toSend, List<string> settingValues, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // The count and the strings both come from this copy, so they agree.
            List<string> localSettingValues = new List<string>(settingValues);

            var size = localSettingValues.Count;
            toSend.Write(size);

            foreach (var item in localSettingValues)
            {
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item, ch);
            }
        }

        // REQ: ch must not be closed.
        public static List<string> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            var size = data.ReadInt32();
            // Negative counts are rejected before any string is read.
            if (size < 0)
            {
                throw new InvalidDataException("Negative list length: " + size);
            }
            var settingValues = new List<string>();

            for (int counter = 0; counter < size; ++counter)
            {
                settingValues.Add(Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch));
            }

            return settingValues;
        }
    }
}
