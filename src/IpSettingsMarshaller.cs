/*
 * Converts IpSettings to and from a binary stream as six optional fields in a fixed order:
 * DhcpEnabled, Address, SubnetMask, Gateway, DnsServers, WinsServers. Each field is a one-byte
 * presence flag followed, only when the flag is true, by the encoding from the matching
 * marshaller. The stream holds no field tags, so SizeOf, Encode and Decode must walk the fields in
 * the same order.
 */
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;
using System.IO;

namespace Ixvera.IFace.Cosi
{
    public static class IpSettingsMarshaller
    {
        /// <summary>
        /// Counts one flag byte per field plus each present field's encoded size, so a value with
        /// every field unset comes to 6 bytes; the terms must match what Encode writes.
        /// </summary>
        public static int SizeOf(IpSettings value)
        {
            return 0 +
            /* Compute size for DhcpEnabled.*/
            (1 + (!value.DhcpEnabled.HasValue ? 0 : BoolMarshaller.SizeOf(value.DhcpEnabled.Value))) +
            /* Compute size for Address.*/
            (1 + (value.Address == null ? 0 : StringMarshaller.SizeOf(value.Address))) +
            /* Compute size for SubnetMask.*/
            (1 + (value.SubnetMask == null ? 0 : StringMarshaller.SizeOf(value.SubnetMask))) +
            /* Compute size for Gateway.*/
            (1 + (value.Gateway == null ? 0 : StringMarshaller.SizeOf(value.Gateway))) +
            /* Compute size for DnsServers.*/
            (1 + (value.DnsServers == null ? 0 : DnsServerListMarshaller.SizeOf(value.DnsServers))) +
            /* Compute size for WinsServers.*/
            (1 + (value.WinsServers == null ? 0 : WinsServerListMarshaller.SizeOf(value.WinsServers)));
        }
        /// <summary>
        /// The connection handler goes to every inner marshaller, while brokers are passed only to
        /// the two server-list marshallers.
        /// </summary>
        public static void Encode(BinaryWriter toSend, IpSettings item,ConnectionHandler ch,IInterfaceBrokers brokers)
        {
            // Encoding DhcpEnabled.
            bool? local = item.DhcpEnabled;
            // BinaryWriter writes a bool as one byte, which is the 1 counted per field in SizeOf;
            // after a false flag nothing more is written for the field.
            toSend.Write(local != null);
            if (local != null)
            {
                BoolMarshaller.Encode(toSend, local.Value, ch);
            }

            // Encoding Address.
            string local_ = item.Address;
            toSend.Write(local_ != null);
            if (local_ != null)
            {
                StringMarshaller.Encode(toSend, local_, ch);
            }

            // Encoding SubnetMask.
            string local_2 = item.SubnetMask;
            toSend.Write(local_2 != null);
            if (local_2 != null)
            {
                StringMarshaller.Encode(toSend, local_2, ch);
            }

            // Encoding Gateway.
            string local_3 = item.Gateway;
            toSend.Write(local_3 != null);
            if (local_3 != null)
            {
                StringMarshaller.Encode(toSend, local_3, ch);
            }

            // Encoding DnsServers.
            List<string> local_4 = item.DnsServers;
            // An empty list is not null, so it gets a true flag and is still handed to
            // DnsServerListMarshaller.
            toSend.Write(local_4 != null);
            if (local_4 != null)
            {
                DnsServerListMarshaller.Encode(toSend, local_4, ch, brokers);
            }

            // Encoding WinsServers.
            List<string> local_5 = item.WinsServers;
            toSend.Write(local_5 != null);
            if (local_5 != null)
            {
                WinsServerListMarshaller.Encode(toSend, local_5, ch, brokers);
            }
        }
        /// <summary>
        /// ReadBoolean treats any nonzero byte as true; if one field is read out of Encode's order,
        /// every later field is read from the wrong bytes.
        /// </summary>
        public static IpSettings Decode(BinaryReader data,ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // Fields whose flag reads false are never assigned and keep this new instance's
            // starting values.
            IpSettings value = new IpSettings();
            // Deserializing DhcpEnabled.
            if (data.ReadBoolean())
            {
                bool local = BoolMarshaller.Decode(data, ch);
                value.DhcpEnabled = local;
            }

            // Deserializing Address.
            if (data.ReadBoolean())
            {
                string local_ = StringMarshaller.Decode(data, ch);
                value.Address = local_;
            }

            // Deserializing SubnetMask.
            if (data.ReadBoolean())
            {
                string local_2 = StringMarshaller.Decode(data, ch);
                value.SubnetMask = local_2;
            }

            // Deserializing Gateway.
            if (data.ReadBoolean())
            {
                string local_3 = StringMarshaller.Decode(data, ch);
                value.Gateway = local_3;
            }

            // Deserializing DnsServers.
            if (data.ReadBoolean())
            {
                List<string> local_4 = DnsServerListMarshaller.Decode(data, ch, brokers);
                value.DnsServers = local_4;
            }

            // Deserializing WinsServers.
            if (data.ReadBoolean())
            {
                List<string> local_5 = WinsServerListMarshaller.Decode(data, ch, brokers);
                value.WinsServers = local_5;
            }
            return value;
        }
    }
}
