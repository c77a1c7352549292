using System.Collections.Generic;
using System.IO;
using Ixvera.Proglibs.Ipc2;
using Ixvera.IFace.Cosi;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Marshals PossibleValues as SubKeys followed by Values, with no presence flags and no length
  /// prefix of its own. SizeOf, Encode and Decode must keep this same order.
  /// </summary>
  public static class PossibleValuesMarshaller
  {
    /// <summary>
    /// Gets the length of the given structure when it is wrapped by SerialiserWrapper&lt;PossibleValues&gt;.
    /// It can be used to determine the lower bound on the needed length of the uncompressed buffer.
    /// </summary>
    /// <param name="value">The value to marshal.</param>
    public static int SizeOf(PossibleValues value)
    {
      // The size is the plain sum of the two list encodings. Neither field is optional, so no flag
      // byte is added.
      return 0
        +SettingKeysMarshaller.SizeOf(value.SubKeys)
        +SettingValuesListMarshaller.SizeOf(value.Values)
      ;
    }

    /// <summary>
    /// Encode an instance of PossibleValues.
    /// </summary>
    /// <param name="toSend">The BinaryWriter to use.</param>
    /// <param name="item">The value to marshal.</param>
    /// <param name="ch">The connection handle associated to this data.</param>
    /// <param name="brokers">The brokers to use for encoding interfaces.</param>
    public static void Encode(BinaryWriter toSend, PossibleValues item, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      List<string> subKeys = item.SubKeys;
      // Both lists are required on the wire and have no null flag, so a null list is asserted here
      // rather than encoded.
      Dus.Assert(subKeys != null, "Marshalling error: Non-optional element 'item.SubKeys' in struct 'PossibleValues' is null!");
      SettingKeysMarshaller.Encode(toSend, subKeys, ch, brokers);
      List<List<string>> values = item.Values;
      Dus.Assert(values != null, "Marshalling error: Non-optional element 'item.Values' in struct 'PossibleValues' is null!");
      SettingValuesListMarshaller.Encode(toSend, values, ch, brokers);
    }

    /// <summary>
    /// Decode an instance of PossibleValues.
    /// </summary>
    /// <param name="data">The BinaryReader to use.</param>
    /// <param name="ch">The connection handle associated to this data.</param>
    /// <param name="brokers">The brokers to use for decoding interfaces.</param>
    public static PossibleValues Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      PossibleValues item = new PossibleValues();
      // Read in Encode order. The reader must end exactly at the start of Values for the second
      // decode to line up.
      item.SubKeys = SettingKeysMarshaller.Decode(data, ch, brokers);
      item.Values = SettingValuesListMarshaller.Decode(data, ch, brokers);
      return item;
    }
  } // class PossibleValuesMarshaller
} // namespace Ixvera.IFace.Cosi
