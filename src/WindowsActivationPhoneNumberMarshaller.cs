/*
 * Marshals a WindowsActivationPhoneNumber as its number string followed by an optional Remark. A
 * bool flag written before the Remark tells the reader whether a Remark follows. SizeOf counts the
 * flag in every case and the Remark's bytes only when one is present, matching what Encode writes.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Layout: PhoneNumber, then an optional Remark behind a one-byte flag.
  /// </summary>
  public static class WindowsActivationPhoneNumberMarshaller
  {
    public static int SizeOf(WindowsActivationPhoneNumber value)
    {
      return 0
        +StringMarshaller.SizeOf(value.PhoneNumber)
        +(1+(value.Remark == null ? 0 : (WindowsActivationPhoneNumberRemarkMarshaller.SizeOf(value.Remark.Value))))
      ;
    }

    public static void Encode(BinaryWriter toSend, WindowsActivationPhoneNumber item, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      StringMarshaller.Encode(toSend, item.PhoneNumber, ch);
      WindowsActivationPhoneNumberRemark? remark = item.Remark;
      toSend.Write(remark != null);
      if (remark != null) {
        WindowsActivationPhoneNumberRemarkMarshaller.Encode(toSend, remark.Value, ch);
      }
    }

    public static WindowsActivationPhoneNumber Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      WindowsActivationPhoneNumber item = new WindowsActivationPhoneNumber();
      item.PhoneNumber = StringMarshaller.Decode(data, ch);
      // On a false flag no Remark bytes are read, and Remark is left as the new item has it.
      if (data.ReadBoolean()) {
        item.Remark = WindowsActivationPhoneNumberRemarkMarshaller.Decode(data, ch);
      }
      return item;
    }
  } // class WindowsActivationPhoneNumberMarshaller
} // namespace Ixvera.IFace.Cosi
