/*
 * Serializes a list of string lists in two levels: an outer Int32 count, then each inner list in
 * the format of SettingValuesMarshaller, which carries its own count followed by its strings.
 * Example: [["a"], []] becomes 2, then 1 and "a", then 0.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class SettingValuesListMarshaller{
        public static int SizeOf(List<List<string>> value)
        {
            const int listSizeSize = sizeof(Int32);

            var size = listSizeSize;

            foreach(var item in value)
            {
                // For [["a"], []] the total is 4 + (4 + size of "a") + 4, since each inner list
                // adds its own count prefix.
                size += SettingValuesMarshaller.SizeOf(item);
            }

            return size;
        }

        public static void Encode(BinaryWriter toSend, List<List<string>> settingValuesList, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // Only the outer list is copied; each inner list is handed to SettingValuesMarshaller,
            // which copies it itself.
            List<List<string>> localSettingValuesList = new List<List<string>>(settingValuesList);

            var size = localSettingValuesList.Count;
            toSend.Write(size);

            foreach (var item in localSettingValuesList)
            {
                SettingValuesMarshaller.Encode(toSend, item, ch, brokers);
            }
        }

        // REQ: ch must not be closed.
        public static List<List<string>> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            var size = data.ReadInt32();
            // Only the outer count is checked here; each inner count is checked by
            // SettingValuesMarshaller.Decode.
            if (size < 0)
            {
                throw new InvalidDataException("Negative list length: " + size);
            }
            var settingValuesList = new List<List<string>>();

            for (int counter = 0; counter < size; ++counter)
            {
                settingValuesList.Add(SettingValuesMarshaller.Decode(data, ch, brokers));
            }

            return settingValuesList;
        }
    }
}
