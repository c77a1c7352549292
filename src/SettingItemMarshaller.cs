/*
 * Writes a setting item as its key string followed by its value string and reads them back in that
 * order. Its size is the sum of the two string sizes.
 */
using System.IO;
using Int32Marshaller = Ixvera.Proglibs.Ipc2.IntMarshaller;
using ConnectionHandler = Ixvera.Proglibs.Ipc2.ConnectionHandler;
using IStub = Ixvera.Proglibs.Ipc2.IStub;
using IProxy = Ixvera.Proglibs.Ipc2.IProxy;

namespace Ixvera.IFace.Cosi
{
    public static class SettingItemMarshaller
    {
    public static int SizeOf(SettingItem value)
    {
      return 0 + Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.Key) + Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.Value);
    }

    public static void Encode(BinaryWriter toSend, SettingItem item, ConnectionHandler ch,  IInterfaceBrokers brokers)
    {
      Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.Key, ch);
      Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.Value, ch);
    }

    public static SettingItem Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      // Object initializer assignments run in written order, so Key is decoded before Value,
      // matching Encode.
      return new SettingItem() { Key = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch) , Value = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch) };
    }
  }
}
