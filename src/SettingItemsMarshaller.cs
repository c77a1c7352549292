/*
 * Serializes a list of SettingItem as an Int32 count followed by every item encoded by
 * SettingItemMarshaller, passing ch and brokers through. Decode reads the count, rejects negatives
 * and decodes that many items, keeping their order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class SettingItemsMarshaller{
        public static int SizeOf(List<SettingItem> value)
        {
            const int listSizeSize = sizeof(Int32);

            var size = listSizeSize;

            foreach(var item in value)
            {
                // The list's size is 4 for the count plus each item's size as reported by
                // SettingItemMarshaller.
                size += SettingItemMarshaller.SizeOf(item);
            }

            return size;
        }

        public static void Encode(BinaryWriter toSend, List<SettingItem> settingItems, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // Counting and iterating the same copy keeps the written count equal to the number of
            // items that follow.
            List<SettingItem> localSettingItems = new List<SettingItem>(settingItems);

            var size = localSettingItems.Count;
            toSend.Write(size);

            foreach (var item in localSettingItems)
            {
                SettingItemMarshaller.Encode(toSend, item, ch, brokers);
            }
        }

        // REQ: ch must not be closed.
        public static List<SettingItem> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            var size = data.ReadInt32();
            if (size < 0)
            {
                throw new InvalidDataException("Negative list length: " + size);
            }
            var settingItems = new List<SettingItem>();

            for (int counter = 0; counter < size; ++counter)
            {
                settingItems.Add(SettingItemMarshaller.Decode(data, ch, brokers));
            }

            return settingItems;
        }
    }
}
