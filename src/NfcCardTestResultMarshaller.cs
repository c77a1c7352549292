using System.IO;
using Ixvera.Proglibs.Ipc2;
using Ixvera.IFace.Cosi;

namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Layout: ReaderId and ReaderName are always written. Five optional fields follow, each as a
  /// one-byte presence flag, then the value only when the flag is true.
  /// </summary>
  public static class NfcCardTestResultMarshaller
  {
    /// <summary>
    /// Gets the length of the given structure when it is wrapped by SerialiserWrapper&lt;NfcCardTestResult&gt;.
    /// It can be used to determine the lower bound on the needed length of the uncompressed buffer.
    /// </summary>
    /// <param name="value">The value to marshal.</param>
    public static int SizeOf(NfcCardTestResult value)
    {
      // Each optional field costs one flag byte even when it is null. Example: with all five
      // optional fields null, the size is the two reader strings plus 5 bytes.
      return 0
        +StringMarshaller.SizeOf(value.ReaderId)
        +StringMarshaller.SizeOf(value.ReaderName)
        +(1+(value.CardStatus == null ? 0 : (ProcessCardResultMarshaller.SizeOf(value.CardStatus.Value))))
        +(1+(value.CardName == null ? 0 : (StringMarshaller.SizeOf(value.CardName))))
        +(1+(value.CardAtr == null ? 0 : (StringMarshaller.SizeOf(value.CardAtr))))
        +(1+(value.RawUid == null ? 0 : (StringMarshaller.SizeOf(value.RawUid))))
        +(1+(value.FormattedUid == null ? 0 : (StringMarshaller.SizeOf(value.FormattedUid))))
      ;
    }

    /// <summary>
    /// Encode an instance of NfcCardTestResult.
    /// </summary>
    /// <param name="toSend">The BinaryWriter to use.</param>
    /// <param name="item">The value to marshal.</param>
    /// <param name="ch">The connection handle associated to this data.</param>
    /// <param name="brokers">The brokers to use for encoding interfaces.</param>
    public static void Encode(BinaryWriter toSend, NfcCardTestResult item, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      StringMarshaller.Encode(toSend, item.ReaderId, ch);
      StringMarshaller.Encode(toSend, item.ReaderName, ch);
      ProcessCardResult? cardstatus = item.CardStatus;
      // BinaryWriter writes a bool as a single byte, which matches the 1 counted per optional
      // field in SizeOf.
      toSend.Write(cardstatus != null);
      if (cardstatus != null) {
        // Value is read only after the null check, so an absent status never reaches the
        // marshaller.
        ProcessCardResultMarshaller.Encode(toSend, cardstatus.Value, ch);
      }
      string cardname = item.CardName;
      toSend.Write(cardname != null);
      if (cardname != null) {
        StringMarshaller.Encode(toSend, cardname, ch);
      }
      string cardatr = item.CardAtr;
      toSend.Write(cardatr != null);
      if (cardatr != null) {
        StringMarshaller.Encode(toSend, cardatr, ch);
      }
      string rawuid = item.RawUid;
      toSend.Write(rawuid != null);
      if (rawuid != null) {
        StringMarshaller.Encode(toSend, rawuid, ch);
      }
      string formatteduid = item.FormattedUid;
      toSend.Write(formatteduid != null);
      if (formatteduid != null) {
        StringMarshaller.Encode(toSend, formatteduid, ch);
      }
    }

    /// <summary>
    /// Decode an instance of NfcCardTestResult.
    /// </summary>
    /// <param name="data">The BinaryReader to use.</param>
    /// <param name="ch">The connection handle associated to this data.</param>
    /// <param name="brokers">The brokers to use for decoding interfaces.</param>
    public static NfcCardTestResult Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      NfcCardTestResult item = new NfcCardTestResult();
      item.ReaderId = StringMarshaller.Decode(data, ch);
      item.ReaderName = StringMarshaller.Decode(data, ch);
      // Flags are read in the order they were written. A false flag leaves the property as the new
      // instance holds it. Skipping or reordering a read would shift every later field.
      if (data.ReadBoolean()) {
        item.CardStatus = ProcessCardResultMarshaller.Decode(data, ch);
      }
      if (data.ReadBoolean()) {
        item.CardName = StringMarshaller.Decode(data, ch);
      }
      if (data.ReadBoolean()) {
        item.CardAtr = StringMarshaller.Decode(data, ch);
      }
      if (data.ReadBoolean()) {
        item.RawUid = StringMarshaller.Decode(data, ch);
      }
      if (data.ReadBoolean()) {
        item.FormattedUid = StringMarshaller.Decode(data, ch);
      }
      return item;
    }
  } // class NfcCardTestResultMarshaller
} // namespace Ixvera.IFace.Cosi
