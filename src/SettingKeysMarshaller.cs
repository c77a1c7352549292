/*
 * Converts a list of setting key strings to an Int32 count followed by each key via the shared
 * string marshaller, and back. The reader must be positioned on the count that Encode wrote;
 * Decode then consumes exactly that many strings.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi{
    public static class SettingKeysMarshaller{
        public static int SizeOf(List<string> value)
        {
            const int listSizeSize = sizeof(Int32);

            var size = listSizeSize;

            foreach(var item in value)
            {
                // Each key's size comes from the same string marshaller that Encode uses.
                size += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(item);
            }

            return size;
        }

        public static void Encode(BinaryWriter toSend, List<string> settingKeys, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // A null argument throws in the copy constructor before anything is written.
            List<string> localSettingKeys = new List<string>(settingKeys);

            var size = localSettingKeys.Count;
            toSend.Write(size);

            foreach (var item in localSettingKeys)
            {
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item, ch);
            }
        }

        // REQ: ch must not be closed.
        public static List<string> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            var size = data.ReadInt32();
            // A negative count cannot come from Encode, which writes List.Count, and is rejected
            // here.
            if (size < 0)
            {
                throw new InvalidDataException("Negative list length: " + size);
            }
            var settingKeys = new List<string>();

            for (int counter = 0; counter < size; ++counter)
            {
                settingKeys.Add(Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch));
            }

            return settingKeys;
        }
    }
}
