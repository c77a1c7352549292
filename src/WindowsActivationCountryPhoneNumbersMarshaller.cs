/*
 * Writes and reads a WindowsActivationCountryPhoneNumbers value by handing each field to that
 * field's own marshaller in turn. The stream holds no field tags of its own. SizeOf, Encode and
 * Decode must therefore name the same fields in the same order, and changing one of them without
 * the others misaligns every later read.
 */
using System.Collections.Generic;
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Layout: Country, then the phone number list.
  /// </summary>
  public static class WindowsActivationCountryPhoneNumbersMarshaller
  {
    public static int SizeOf(WindowsActivationCountryPhoneNumbers value)
    {
      return 0
        +CountryMarshaller.SizeOf(value.Country)
        +WindowsActivationPhoneNumberListMarshaller.SizeOf(value.PhoneNumbers)
      ;
    }

    public static void Encode(BinaryWriter toSend, WindowsActivationCountryPhoneNumbers item, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      CountryMarshaller.Encode(toSend, item.Country, ch);
      WindowsActivationPhoneNumberListMarshaller.Encode(toSend, item.PhoneNumbers, ch, brokers);
    }

    public static WindowsActivationCountryPhoneNumbers Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      // Each decode fills a new item, so no field value is carried over from an earlier call.
      WindowsActivationCountryPhoneNumbers item = new WindowsActivationCountryPhoneNumbers();
      item.Country = CountryMarshaller.Decode(data, ch);
      item.PhoneNumbers = WindowsActivationPhoneNumberListMarshaller.Decode(data, ch, brokers);
      return item;
    }
  } // class WindowsActivationCountryPhoneNumbersMarshaller
} // namespace Ixvera.IFace.Cosi
