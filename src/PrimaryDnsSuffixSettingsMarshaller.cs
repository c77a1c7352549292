/*
 * Converts PrimaryDnsSuffixSettings to and from a binary stream as two optional fields,
 * PrimaryDnsSuffix then DnsSuffixFollowsDomain. Each is a one-byte presence flag followed by the
 * value when present, and SizeOf, Encode and Decode must keep that order.
 */
using Ixvera.Proglibs.Ipc2;
using System.IO;

namespace Ixvera.IFace.Cosi
{
    public static class PrimaryDnsSuffixSettingsMarshaller
    {
        /// <summary>
        /// Both fields absent gives 2 bytes, the two flags alone; each present field adds its
        /// marshaller's size.
        /// </summary>
        public static int SizeOf(PrimaryDnsSuffixSettings value)
        {
            return 0 +
            /* Compute size for PrimaryDnsSuffix.*/
            (1 + (value.PrimaryDnsSuffix == null ? 0 : StringMarshaller.SizeOf(value.PrimaryDnsSuffix))) +
            /* Compute size for DnsSuffixFollowsDomain.*/
            (1 + (!value.DnsSuffixFollowsDomain.HasValue ? 0 : BoolMarshaller.SizeOf(value.DnsSuffixFollowsDomain.Value)));
        }
        public static void Encode(BinaryWriter toSend, PrimaryDnsSuffixSettings item,ConnectionHandler ch,IInterfaceBrokers brokers)
        {
            // Encoding PrimaryDnsSuffix.
            string local = item.PrimaryDnsSuffix;
            toSend.Write(local != null);
            if (local != null)
            {
                StringMarshaller.Encode(toSend, local, ch);
            }

            // Encoding DnsSuffixFollowsDomain.
            bool? local_ = item.DnsSuffixFollowsDomain;
            // A nullable bool equals null only when it has no value, so a stored false is still
            // present and gets encoded; only an unset value writes a false flag alone.
            toSend.Write(local_ != null);
            if (local_ != null)
            {
                BoolMarshaller.Encode(toSend, local_.Value, ch);
            }
        }
        public static PrimaryDnsSuffixSettings Decode(BinaryReader data,ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            PrimaryDnsSuffixSettings value = new PrimaryDnsSuffixSettings();
            // Deserializing PrimaryDnsSuffix.
            if (data.ReadBoolean())
            {
                string local = StringMarshaller.Decode(data, ch);
                value.PrimaryDnsSuffix = local;
            }

            // Deserializing DnsSuffixFollowsDomain.
            if (data.ReadBoolean())
            {
                bool local_ = BoolMarshaller.Decode(data, ch);
                value.DnsSuffixFollowsDomain = local_;
            }
            // Fields whose flag was false are left as the new instance has them.
            return value;
        }
    }
}
