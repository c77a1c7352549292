using System.IO;
using Ixvera.Proglibs.Ipc2;
using Ixvera.IFace.Cosi;

namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Layout: resource name, then an optional file system behind a one-byte flag, then total and
  /// free size as doubles.
  /// </summary>
  public static class ResourceInfoMarshaller
  {
    /// <summary>
    /// Gets the length of the given structure when it is wrapped by SerialiserWrapper&lt;ResourceInfo&gt;.
    /// It can be used to determine the lower bound on the needed length of the uncompressed buffer.
    /// </summary>
    /// <param name="value">The value to marshal.</param>
    public static int SizeOf(ResourceInfo value)
    {
      // The file system costs 1 byte when absent and 1 plus its own size when present. The two
      // doubles are always counted.
      return 0
        +ResourceMarshaller.SizeOf(value.ResourceName)
        +(1+(value.FileSystem == null ? 0 : (FileSystemMarshaller.SizeOf(value.FileSystem.Value))))
        +DoubleMarshaller.SizeOf(value.TotalSize)
        +DoubleMarshaller.SizeOf(value.FreeSize)
      ;
    }

    /// <summary>
    /// Encode an instance of ResourceInfo.
    /// </summary>
    /// <param name="toSend">The BinaryWriter to use.</param>
    /// <param name="item">The value to marshal.</param>
    /// <param name="ch">The connection handle associated to this data.</param>
    /// <param name="brokers">The brokers to use for encoding interfaces.</param>
    public static void Encode(BinaryWriter toSend, ResourceInfo item, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      ResourceMarshaller.Encode(toSend, item.ResourceName, ch);
      FileSystem? filesystem = item.FileSystem;
      // The flag is written even when the file system is absent, so the reader knows whether one
      // comes before the sizes.
      toSend.Write(filesystem != null);
      if (filesystem != null) {
        FileSystemMarshaller.Encode(toSend, filesystem.Value, ch);
      }
      DoubleMarshaller.Encode(toSend, item.TotalSize, ch);
      DoubleMarshaller.Encode(toSend, item.FreeSize, ch);
    }

    /// <summary>
    /// Decode an instance of ResourceInfo.
    /// </summary>
    /// <param name="data">The BinaryReader to use.</param>
    /// <param name="ch">The connection handle associated to this data.</param>
    /// <param name="brokers">The brokers to use for decoding interfaces.</param>
    public static ResourceInfo Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      ResourceInfo item = new ResourceInfo();
      item.ResourceName = ResourceMarshaller.Decode(data, ch);
      // A false flag goes straight on to TotalSize, and FileSystem keeps what the new instance
      // holds.
      if (data.ReadBoolean()) {
        item.FileSystem = FileSystemMarshaller.Decode(data, ch);
      }
      item.TotalSize = DoubleMarshaller.Decode(data, ch);
      item.FreeSize = DoubleMarshaller.Decode(data, ch);
      return item;
    }
  } // class ResourceInfoMarshaller
} // namespace Ixvera.IFace.Cosi
