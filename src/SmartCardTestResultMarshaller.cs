using System.Collections.Generic;
using System.IO;
using Ixvera.Proglibs.Ipc2;
using Ixvera.IFace.Cosi;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Same layout as NfcCardTestResult up to CardAtr, then a required certificate list with no
  /// presence flag in front of it.
  /// </summary>
  public static class SmartCardTestResultMarshaller
  {
    /// <summary>
    /// Gets the length of the given structure when it is wrapped by SerialiserWrapper&lt;SmartCardTestResult&gt;.
    /// It can be used to determine the lower bound on the needed length of the uncompressed buffer.
    /// </summary>
    /// <param name="value">The value to marshal.</param>
    public static int SizeOf(SmartCardTestResult value)
    {
      // The three optional fields add one flag byte each, and the certificate list adds only its
      // own size. Example: with all three null, the size is the two reader strings, plus 3 bytes,
      // plus the list.
      return 0
        +StringMarshaller.SizeOf(value.ReaderId)
        +StringMarshaller.SizeOf(value.ReaderName)
        +(1+(value.CardStatus == null ? 0 : (ProcessCardResultMarshaller.SizeOf(value.CardStatus.Value))))
        +(1+(value.CardName == null ? 0 : (StringMarshaller.SizeOf(value.CardName))))
        +(1+(value.CardAtr == null ? 0 : (StringMarshaller.SizeOf(value.CardAtr))))
        +ExtendedCertificateListMarshaller.SizeOf(value.Certificates)
      ;
    }

    /// <summary>
    /// Encode an instance of SmartCardTestResult.
    /// </summary>
    /// <param name="toSend">The BinaryWriter to use.</param>
    /// <param name="item">The value to marshal.</param>
    /// <param name="ch">The connection handle associated to this data.</param>
    /// <param name="brokers">The brokers to use for encoding interfaces.</param>
    public static void Encode(BinaryWriter toSend, SmartCardTestResult item, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      StringMarshaller.Encode(toSend, item.ReaderId, ch);
      StringMarshaller.Encode(toSend, item.ReaderName, ch);
      ProcessCardResult? cardstatus = item.CardStatus;
      toSend.Write(cardstatus != null);
      if (cardstatus != null) {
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
      List<ExtendedCertificate> certificates = item.Certificates;
      // Certificates has no null flag, so a null list is asserted here. An empty list passes the
      // check.
      Dus.Assert(certificates != null, "Marshalling error: Non-optional element 'item.Certificates' in struct 'SmartCardTestResult' is null!");
      ExtendedCertificateListMarshaller.Encode(toSend, certificates, ch, brokers);
    }

    /// <summary>
    /// Decode an instance of SmartCardTestResult.
    /// </summary>
    /// <param name="data">The BinaryReader to use.</param>
    /// <param name="ch">The connection handle associated to this data.</param>
    /// <param name="brokers">The brokers to use for decoding interfaces.</param>
    public static SmartCardTestResult Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      SmartCardTestResult item = new SmartCardTestResult();
      item.ReaderId = StringMarshaller.Decode(data, ch);
      item.ReaderName = StringMarshaller.Decode(data, ch);
      // Flag order must match Encode. A false flag leaves the property as the new instance holds
      // it.
      if (data.ReadBoolean()) {
        item.CardStatus = ProcessCardResultMarshaller.Decode(data, ch);
      }
      if (data.ReadBoolean()) {
        item.CardName = StringMarshaller.Decode(data, ch);
      }
      if (data.ReadBoolean()) {
        item.CardAtr = StringMarshaller.Decode(data, ch);
      }
      // Read unconditionally, because Encode always writes the list after the three optional
      // fields.
      item.Certificates = ExtendedCertificateListMarshaller.Decode(data, ch, brokers);
      return item;
    }
  } // class SmartCardTestResultMarshaller
} // namespace Ixvera.IFace.Cosi
