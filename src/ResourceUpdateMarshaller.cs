using System.IO;
using Ixvera.Proglibs.Ipc2;
using Ixvera.IFace.Cosi;

namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// ResourceUpdate is two required fields, resource name then status, with no flags. SizeOf,
  /// Encode and Decode must list them in that order.
  /// </summary>
  public static class ResourceUpdateMarshaller
  {
    /// <summary>
    /// Gets the length of the given structure when it is wrapped by SerialiserWrapper&lt;ResourceUpdate&gt;.
    /// It can be used to determine the lower bound on the needed length of the uncompressed buffer.
    /// </summary>
    /// <param name="value">The value to marshal.</param>
    public static int SizeOf(ResourceUpdate value)
    {
      // There are no optional fields, so there are no flag bytes. The size is just the two field
      // sizes added together.
      return 0
        +ResourceMarshaller.SizeOf(value.ResourceName)
        +ResourceStatusMarshaller.SizeOf(value.Status)
      ;
    }

    /// <summary>
    /// Encode an instance of ResourceUpdate.
    /// </summary>
    /// <param name="toSend">The BinaryWriter to use.</param>
    /// <param name="item">The value to marshal.</param>
    /// <param name="ch">The connection handle associated to this data.</param>
    /// <param name="brokers">The brokers to use for encoding interfaces.</param>
    public static void Encode(BinaryWriter toSend, ResourceUpdate item, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      ResourceMarshaller.Encode(toSend, item.ResourceName, ch);
      ResourceStatusMarshaller.Encode(toSend, item.Status, ch);
    }

    /// <summary>
    /// Decode an instance of ResourceUpdate.
    /// </summary>
    /// <param name="data">The BinaryReader to use.</param>
    /// <param name="ch">The connection handle associated to this data.</param>
    /// <param name="brokers">The brokers to use for decoding interfaces.</param>
    public static ResourceUpdate Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      ResourceUpdate item = new ResourceUpdate();
      // The order must match Encode: the name is read first, then the status.
      item.ResourceName = ResourceMarshaller.Decode(data, ch);
      item.Status = ResourceStatusMarshaller.Decode(data, ch);
      return item;
    }
  } // class ResourceUpdateMarshaller
} // namespace Ixvera.IFace.Cosi
