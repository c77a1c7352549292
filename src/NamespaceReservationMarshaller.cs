/*
 * Serialises a NamespaceReservation as the Url string followed by the Account enum, which
 * AccountNameMarshaller always writes as four bytes.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Layout: Url, then Account.
  /// </summary>
  public static class NamespaceReservationMarshaller
  {
    public static int SizeOf(NamespaceReservation value)
    {
      return 0
        +StringMarshaller.SizeOf(value.Url)
        +AccountNameMarshaller.SizeOf(value.Account)
      ;
    }

    public static void Encode(BinaryWriter toSend, NamespaceReservation item, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      StringMarshaller.Encode(toSend, item.Url, ch);
      AccountNameMarshaller.Encode(toSend, item.Account, ch);
    }

    /// <summary>
    /// Url's encoding is consumed first, so the four Account bytes are read from wherever it ends.
    /// </summary>
    public static NamespaceReservation Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      NamespaceReservation item = new NamespaceReservation();
      item.Url = StringMarshaller.Decode(data, ch);
      item.Account = AccountNameMarshaller.Decode(data, ch);
      return item;
    }
  } // class NamespaceReservationMarshaller
} // namespace Ixvera.IFace.Cosi
