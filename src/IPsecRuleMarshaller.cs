/*
 * Writes an IPsecRule as six fields that are always present, followed by the pre-shared key, and
 * reads the rule back in the same sequence. SizeOf counts the key's Boolean byte every time but
 * adds the key's own length only when the key is non-null, matching the conditional write in
 * Encode.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Layout: Id, Name, RemoteAddress, Mode, Authentication, KeyExchange, then an
  /// optional PreSharedKey behind a one-byte flag.
  /// </summary>
  public static class IPsecRuleMarshaller
  {
    public static int SizeOf(IPsecRule value)
    {
      // The last term is 1 for a null key and 1 plus the string's size otherwise, mirroring the
      // flag byte and the conditional write in Encode.
      return 0
        +IntMarshaller.SizeOf(value.Id)
        +StringMarshaller.SizeOf(value.Name)
        +StringMarshaller.SizeOf(value.RemoteAddress)
        +IPsecModeMarshaller.SizeOf(value.Mode)
        +IPsecAuthenticationMarshaller.SizeOf(value.Authentication)
        +IPsecKeyExchangeMarshaller.SizeOf(value.KeyExchange)
        +(1+(value.PreSharedKey == null ? 0 : (StringMarshaller.SizeOf(value.PreSharedKey))))
      ;
    }

    public static void Encode(BinaryWriter toSend, IPsecRule item, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      IntMarshaller.Encode(toSend, item.Id, ch);
      StringMarshaller.Encode(toSend, item.Name, ch);
      StringMarshaller.Encode(toSend, item.RemoteAddress, ch);
      IPsecModeMarshaller.Encode(toSend, item.Mode, ch);
      IPsecAuthenticationMarshaller.Encode(toSend, item.Authentication, ch);
      IPsecKeyExchangeMarshaller.Encode(toSend, item.KeyExchange, ch);
      // The property is read once into a local, so the flag and the encoded string are taken from
      // the same value.
      string presharedkey = item.PreSharedKey;
      // BinaryWriter writes a bool as one byte, 1 or 0; Decode's ReadBoolean consumes that byte
      // before deciding whether a string follows.
      toSend.Write(presharedkey != null);
      if (presharedkey != null) {
        StringMarshaller.Encode(toSend, presharedkey, ch);
      }
    }

    public static IPsecRule Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      IPsecRule item = new IPsecRule();
      item.Id = IntMarshaller.Decode(data, ch);
      item.Name = StringMarshaller.Decode(data, ch);
      item.RemoteAddress = StringMarshaller.Decode(data, ch);
      item.Mode = IPsecModeMarshaller.Decode(data, ch);
      item.Authentication = IPsecAuthenticationMarshaller.Decode(data, ch);
      item.KeyExchange = IPsecKeyExchangeMarshaller.Decode(data, ch);
      // When the flag is false nothing more is read, and PreSharedKey keeps the null it has on a
      // new IPsecRule.
      if (data.ReadBoolean()) {
        item.PreSharedKey = StringMarshaller.Decode(data, ch);
      }
      return item;
    }
  } // class IPsecRuleMarshaller
} // namespace Ixvera.IFace.Cosi
