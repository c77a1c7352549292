using System.IO;
using Ixvera.Proglibs.Ipc2;
using Ixvera.IFace.Cosi;

namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// LinkInfo is speed followed by duplex, both required and unflagged. The three methods must keep
  /// this order.
  /// </summary>
  public static class LinkInfoMarshaller
  {
    /// <summary>
    /// Gets the length of the given structure when it is wrapped by SerialiserWrapper&lt;LinkInfo&gt;.
    /// It can be used to determine the lower bound on the needed length of the uncompressed buffer.
    /// </summary>
    /// <param name="value">The value to marshal.</param>
    public static int SizeOf(LinkInfo value)
    {
      // The size is the sum of the two field sizes, with no flag bytes.
      return 0
        +LinkSpeedMarshaller.SizeOf(value.Speed)
        +LinkDuplexMarshaller.SizeOf(value.Duplex)
      ;
    }

    /// <summary>
    /// Encode an instance of LinkInfo.
    /// </summary>
    /// <param name="toSend">The BinaryWriter to use.</param>
    /// <param name="item">The value to marshal.</param>
    /// <param name="ch">The connection handle associated to this data.</param>
    /// <param name="brokers">The brokers to use for encoding interfaces.</param>
    public static void Encode(BinaryWriter toSend, LinkInfo item, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      LinkSpeedMarshaller.Encode(toSend, item.Speed, ch);
      LinkDuplexMarshaller.Encode(toSend, item.Duplex, ch);
    }

    /// <summary>
    /// Decode an instance of LinkInfo.
    /// </summary>
    /// <param name="data">The BinaryReader to use.</param>
    /// <param name="ch">The connection handle associated to this data.</param>
    /// <param name="brokers">The brokers to use for decoding interfaces.</param>
    public static LinkInfo Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      LinkInfo item = new LinkInfo();
      // Decode reads speed first, then duplex, matching Encode. Swapping them would mix up the two
      // values.
      item.Speed = LinkSpeedMarshaller.Decode(data, ch);
      item.Duplex = LinkDuplexMarshaller.Decode(data, ch);
      return item;
    }
  } // class LinkInfoMarshaller
} // namespace Ixvera.IFace.Cosi
