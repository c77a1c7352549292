/*
 * Maps each enum type of the interface to a fixed four-byte integer. Encode casts the value to int
 * and writes it with BinaryWriter, Decode reads an Int32 and casts it back, and SizeOf returns the
 * constant 4 whatever the value. The classes are independent and share no state; a caller picks
 * the one that matches the enum type. The cast does no range check, so an integer with no matching
 * member still decodes into a value of the enum type. A stream with fewer than four bytes left
 * makes ReadInt32 throw EndOfStreamException.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
    /// <summary>
    /// Each enum travels as one Int32, the same four-byte layout as IPsecModeMarshaller.
    /// </summary>
    public static class CheckPinCodeResultMarshaller
    {
        /// <summary>
        /// SizeOf ignores value, so five values of this type written in a row occupy 5 × 4 = 20
        /// bytes.
        /// </summary>
        public static int SizeOf(CheckPinCodeResult value)
        {
            return 4;
        }

        /// <summary>
        /// BinaryWriter writes the int little-endian, so a value whose number is 2 goes out as 02
        /// 00 00 00.
        /// </summary>
        public static void Encode(BinaryWriter toSend, CheckPinCodeResult value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static CheckPinCodeResult Decode(BinaryReader data, ConnectionHandler ch)
        {
            // ReadInt32 consumes four bytes and the cast accepts any result, so 99 decodes even if
            // no member carries that number.
            return (CheckPinCodeResult)data.ReadInt32();
        }
    }

    public static class DotOneXValidateResultMarshaller
    {
        public static int SizeOf(DotOneXValidateResult value)
        {
            return 4;
        }

        /// <summary>
        /// A negative number such as -1 is written as FF FF FF FF and reads back as -1 in Decode.
        /// </summary>
        public static void Encode(BinaryWriter toSend, DotOneXValidateResult value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static DotOneXValidateResult Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (DotOneXValidateResult)data.ReadInt32();
        }
    }

    /// <summary>
    /// ResourceInfo holds its FileSystem as nullable, but this Encode takes a plain FileSystem, so
    /// a null has to be handled before it reaches here.
    /// </summary>
    public static class FileSystemMarshaller
    {
        public static int SizeOf(FileSystem value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, FileSystem value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static FileSystem Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (FileSystem)data.ReadInt32();
        }
    }

    /// <summary>
    /// The encoded bytes carry no type tag, so the decoder must already know that a
    /// FilesharingAccountResult comes next.
    /// </summary>
    public static class FilesharingAccountResultMarshaller
    {
        public static int SizeOf(FilesharingAccountResult value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, FilesharingAccountResult value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static FilesharingAccountResult Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (FilesharingAccountResult)data.ReadInt32();
        }
    }

    public static class FilesharingOperationResultMarshaller
    {
        public static int SizeOf(FilesharingOperationResult value)
        {
            return 4;
        }

        /// <summary>
        /// Encode writes exactly the four bytes SizeOf reports; changing one without the other
        /// would throw off every field that follows.
        /// </summary>
        public static void Encode(BinaryWriter toSend, FilesharingOperationResult value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static FilesharingOperationResult Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (FilesharingOperationResult)data.ReadInt32();
        }
    }

    public static class FirewallRuleMarshaller
    {
        public static int SizeOf(FirewallRule value)
        {
            return 4;
        }

        /// <summary>
        /// int.MaxValue, the largest number that fits, is written as FF FF FF 7F.
        /// </summary>
        public static void Encode(BinaryWriter toSend, FirewallRule value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static FirewallRule Decode(BinaryReader data, ConnectionHandler ch)
        {
            // An EndOfStreamException thrown by ReadInt32 on a short stream is not caught here and
            // reaches the caller.
            return (FirewallRule)data.ReadInt32();
        }
    }

    public static class IntegrityCheckStatusMarshaller
    {
        public static int SizeOf(IntegrityCheckStatus value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, IntegrityCheckStatus value, ConnectionHandler ch)
        {
            // Zero is written as four zero bytes, which is also what a default-initialised value
            // of this type encodes to.
            toSend.Write((int)value);
        }

        public static IntegrityCheckStatus Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (IntegrityCheckStatus)data.ReadInt32();
        }
    }

    /// <summary>
    /// LinkInfo carries one LinkDuplex and one LinkSpeed; through these two classes they take 4 + 4
    /// = 8 bytes.
    /// </summary>
    public static class LinkDuplexMarshaller
    {
        public static int SizeOf(LinkDuplex value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, LinkDuplex value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static LinkDuplex Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (LinkDuplex)data.ReadInt32();
        }
    }

    public static class LinkSpeedMarshaller
    {
        public static int SizeOf(LinkSpeed value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, LinkSpeed value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static LinkSpeed Decode(BinaryReader data, ConnectionHandler ch)
        {
            // Decode is the exact inverse of Encode for every int, so a value comes through a
            // round trip unchanged.
            return (LinkSpeed)data.ReadInt32();
        }
    }

    public static class NetworkStateMarshaller
    {
        public static int SizeOf(NetworkState value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, NetworkState value, ConnectionHandler ch)
        {
            // Two values written back to back fill bytes 0–3 and 4–7, and Decode must then be
            // called twice, in the same order, to get them back.
            toSend.Write((int)value);
        }

        public static NetworkState Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (NetworkState)data.ReadInt32();
        }
    }

    public static class NetworkTestStatusMarshaller
    {
        /// <summary>
        /// The answer is the same for default(NetworkTestStatus) as for any other value, so SizeOf
        /// can be asked before a value is chosen.
        /// </summary>
        public static int SizeOf(NetworkTestStatus value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, NetworkTestStatus value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static NetworkTestStatus Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (NetworkTestStatus)data.ReadInt32();
        }
    }

    public static class NetworkUsageMarshaller
    {
        public static int SizeOf(NetworkUsage value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, NetworkUsage value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static NetworkUsage Decode(BinaryReader data, ConnectionHandler ch)
        {
            // Decode advances the shared reader by four bytes, so the next field's decoder starts
            // right after them.
            return (NetworkUsage)data.ReadInt32();
        }
    }

    /// <summary>
    /// PortDirection values are written as their plain numbers, and the same bytes would decode as
    /// any other enum in this file, so only their position on the wire tells them apart.
    /// </summary>
    public static class PortDirectionMarshaller
    {
        public static int SizeOf(PortDirection value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, PortDirection value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static PortDirection Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (PortDirection)data.ReadInt32();
        }
    }

    /// <summary>
    /// Both card test records hold a nullable CardStatus, while this class handles only a present
    /// ProcessCardResult.
    /// </summary>
    public static class ProcessCardResultMarshaller
    {
        public static int SizeOf(ProcessCardResult value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, ProcessCardResult value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static ProcessCardResult Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (ProcessCardResult)data.ReadInt32();
        }
    }

    public static class ProxyAuthTypesMarshaller
    {
        public static int SizeOf(ProxyAuthTypes value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, ProxyAuthTypes value, ConnectionHandler ch)
        {
            // If values are combined with bitwise OR before encoding, the combined number is sent
            // as it is and Decode returns the same combination.
            toSend.Write((int)value);
        }

        public static ProxyAuthTypes Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (ProxyAuthTypes)data.ReadInt32();
        }
    }

    public static class ProxyTypesMarshaller
    {
        public static int SizeOf(ProxyTypes value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, ProxyTypes value, ConnectionHandler ch)
        {
            // The cast keeps the enum's numeric value, not its name, so renaming a member leaves
            // the bytes unchanged while renumbering one changes them.
            toSend.Write((int)value);
        }

        public static ProxyTypes Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (ProxyTypes)data.ReadInt32();
        }
    }

    /// <summary>
    /// ResourceInfo and ResourceUpdate both name their resource with a Resource value, which this
    /// class encodes in four bytes.
    /// </summary>
    public static class ResourceMarshaller
    {
        public static int SizeOf(Resource value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, Resource value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static Resource Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (Resource)data.ReadInt32();
        }
    }

    /// <summary>
    /// ResourceUpdate pairs a Resource with a ResourceStatus, so through these two classes the pair
    /// takes eight bytes.
    /// </summary>
    public static class ResourceStatusMarshaller
    {
        public static int SizeOf(ResourceStatus value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, ResourceStatus value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static ResourceStatus Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (ResourceStatus)data.ReadInt32();
        }
    }

    public static class UidFormatMarshaller
    {
        public static int SizeOf(UidFormat value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, UidFormat value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        /// <summary>
        /// No member is checked after the cast, so a switch over the result can meet numbers
        /// outside its cases.
        /// </summary>
        public static UidFormat Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (UidFormat)data.ReadInt32();
        }
    }

    public static class UsbEjectStatusMarshaller
    {
        public static int SizeOf(UsbEjectStatus value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, UsbEjectStatus value, ConnectionHandler ch)
        {
            // A value whose number is 256 goes out as 00 01 00 00, low byte first.
            toSend.Write((int)value);
        }

        public static UsbEjectStatus Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (UsbEjectStatus)data.ReadInt32();
        }
    }

    public static class UsbStatusMarshaller
    {
        public static int SizeOf(UsbStatus value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, UsbStatus value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static UsbStatus Decode(BinaryReader data, ConnectionHandler ch)
        {
            // Reading the four bytes 01 00 00 00 yields the value numbered 1.
            return (UsbStatus)data.ReadInt32();
        }
    }

    public static class WebApplicationMarshaller
    {
        public static int SizeOf(WebApplication value)
        {
            // The result is the constant 4, whatever the value and whatever ch is.
            return 4;
        }

        public static void Encode(BinaryWriter toSend, WebApplication value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static WebApplication Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (WebApplication)data.ReadInt32();
        }
    }

    /// <summary>
    /// WindowsActivationCountryPhoneNumbers carries one Country, which this class encodes as four
    /// bytes like any other enum in this file.
    /// </summary>
    public static class CountryMarshaller
    {
        public static int SizeOf(Country value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, Country value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static Country Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (Country)data.ReadInt32();
        }
    }

    /// <summary>
    /// PortSettingsMarshaller writes the ProtocolType with this class right after the port number.
    /// </summary>
    public static class ProtocolTypeMarshaller
    {
        public static int SizeOf(ProtocolType value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, ProtocolType value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static ProtocolType Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (ProtocolType)data.ReadInt32();
        }
    }

    /// <summary>
    /// NamespaceReservationMarshaller writes the AccountName with this class after the Url string.
    /// </summary>
    public static class AccountNameMarshaller
    {
        public static int SizeOf(AccountName value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, AccountName value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static AccountName Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (AccountName)data.ReadInt32();
        }
    }

    /// <summary>
    /// WindowsActivationPhoneNumber holds its Remark as nullable, whereas this Encode takes only a
    /// present value.
    /// </summary>
    public static class WindowsActivationPhoneNumberRemarkMarshaller
    {
        public static int SizeOf(WindowsActivationPhoneNumberRemark value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, WindowsActivationPhoneNumberRemark value, ConnectionHandler ch)
        {
            toSend.Write((int)value);
        }

        public static WindowsActivationPhoneNumberRemark Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (WindowsActivationPhoneNumberRemark)data.ReadInt32();
        }
    }
}
