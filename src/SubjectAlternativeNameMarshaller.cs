/*
 * Writes a SubjectAlternativeName as its type followed by its string value, and reads the pair
 * back in the same order. Because the type comes first, a reader learns what kind of name it has
 * before reading the value.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Layout: Type, then Value.
  /// </summary>
  public static class SubjectAlternativeNameMarshaller
  {
    public static int SizeOf(SubjectAlternativeName value)
    {
      return 0
        +SubjectAlternativeNameTypeMarshaller.SizeOf(value.Type)
        +StringMarshaller.SizeOf(value.Value)
      ;
    }

    public static void Encode(BinaryWriter toSend, SubjectAlternativeName item, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      SubjectAlternativeNameTypeMarshaller.Encode(toSend, item.Type, ch);
      StringMarshaller.Encode(toSend, item.Value, ch);
    }

    /// <summary>
    /// The two reads set every field of the new instance, so no field keeps its default.
    /// </summary>
    public static SubjectAlternativeName Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      SubjectAlternativeName item = new SubjectAlternativeName();
      item.Type = SubjectAlternativeNameTypeMarshaller.Decode(data, ch);
      item.Value = StringMarshaller.Decode(data, ch);
      return item;
    }
  } // class SubjectAlternativeNameMarshaller
} // namespace Ixvera.IFace.Cosi
