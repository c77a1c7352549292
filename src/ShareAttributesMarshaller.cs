/*
 * Encodes ShareAttributes as two strings followed by a string list, and decodes them into a new
 * instance in that order. Only the list marshaller receives brokers, and SizeOf adds the three
 * encoded sizes.
 */
using System.Collections.Generic;
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Layout: Name, Path, then the Access list.
  /// </summary>
  public static class ShareAttributesMarshaller
  {
    public static int SizeOf(ShareAttributes value)
    {
      return 0
        +StringMarshaller.SizeOf(value.Name)
        +StringMarshaller.SizeOf(value.Path)
        +StringListMarshaller.SizeOf(value.Access)
      ;
    }

    public static void Encode(BinaryWriter toSend, ShareAttributes item, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      StringMarshaller.Encode(toSend, item.Name, ch);
      StringMarshaller.Encode(toSend, item.Path, ch);
      // The Access list goes last, so its entries are read only after Name and Path have been
      // consumed.
      StringListMarshaller.Encode(toSend, item.Access, ch, brokers);
    }

    public static ShareAttributes Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      ShareAttributes item = new ShareAttributes();
      item.Name = StringMarshaller.Decode(data, ch);
      item.Path = StringMarshaller.Decode(data, ch);
      item.Access = StringListMarshaller.Decode(data, ch, brokers);
      return item;
    }
  } // class ShareAttributesMarshaller
} // namespace Ixvera.IFace.Cosi
