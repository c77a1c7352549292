/*
 * Converts ControllerProxySettings to and from the wire as three consecutive values, Enabled
 * first. It uses the bool, string and int marshallers in a fixed order that Encode, Decode and
 * SizeOf share.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Layout: Enabled, ProxyName, then ProxyPort.
  /// </summary>
  public static class ControllerProxySettingsMarshaller
  {
    public static int SizeOf(ControllerProxySettings value)
    {
      return 0
        +BoolMarshaller.SizeOf(value.Enabled)
        +StringMarshaller.SizeOf(value.ProxyName)
        +IntMarshaller.SizeOf(value.ProxyPort)
      ;
    }

    public static void Encode(BinaryWriter toSend, ControllerProxySettings item, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      BoolMarshaller.Encode(toSend, item.Enabled, ch);
      StringMarshaller.Encode(toSend, item.ProxyName, ch);
      IntMarshaller.Encode(toSend, item.ProxyPort, ch);
    }

    /// <summary>
    /// ProxyName and ProxyPort are read even when Enabled is false, because Encode always writes
    /// all three fields.
    /// </summary>
    public static ControllerProxySettings Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      ControllerProxySettings item = new ControllerProxySettings();
      item.Enabled = BoolMarshaller.Decode(data, ch);
      item.ProxyName = StringMarshaller.Decode(data, ch);
      item.ProxyPort = IntMarshaller.Decode(data, ch);
      return item;
    }
  } // class ControllerProxySettingsMarshaller
} // namespace Ixvera.IFace.Cosi
