/*
 * Encodes PortSettings as the port number followed by the protocol, whose enum marshaller writes a
 * four-byte integer.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Layout: Number, then Protocol.
  /// </summary>
  public static class PortSettingsMarshaller
  {
    public static int SizeOf(PortSettings value)
    {
      return 0
        +IntMarshaller.SizeOf(value.Number)
        +ProtocolTypeMarshaller.SizeOf(value.Protocol)
      ;
    }

    public static void Encode(BinaryWriter toSend, PortSettings item, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      IntMarshaller.Encode(toSend, item.Number, ch);
      ProtocolTypeMarshaller.Encode(toSend, item.Protocol, ch);
    }

    /// <summary>
    /// Number is read before Protocol; reversing the order in only one of the two methods would
    /// assign the two values to the wrong fields.
    /// </summary>
    public static PortSettings Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      PortSettings item = new PortSettings();
      item.Number = IntMarshaller.Decode(data, ch);
      item.Protocol = ProtocolTypeMarshaller.Decode(data, ch);
      return item;
    }
  } // class PortSettingsMarshaller
} // namespace Ixvera.IFace.Cosi
