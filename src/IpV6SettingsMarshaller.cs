/*
 * Converts an IpV6Settings value to and from a binary stream as nine optional fields, each a
 * one-byte presence flag followed by the value only when present. The field order is DhcpEnabled,
 * DhcpServerAddress, Address, SubnetPrefixLength, LinkLocalAddress, AddressByRouterAdvertisment,
 * DnsServers, WinsServers and Gateway. That puts Gateway last, unlike the IPv4 settings layout
 * where it comes before the server lists. SizeOf, Encode and Decode each walk that same order, so
 * any change in one must be mirrored in the other two.
 */
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;
using System.IO;

namespace Ixvera.IFace.Cosi
{
    public static class IpV6SettingsMarshaller
    {
        /// <summary>
        /// With all nine fields absent the result is nine flag bytes. A value with only Address set
        /// adds StringMarshaller's size for that string to those nine.
        /// </summary>
        public static int SizeOf(IpV6Settings value)
        {
            return 0 +
            /* Compute size for DhcpEnabled.*/
            (1 + (!value.DhcpEnabled.HasValue ? 0 : BoolMarshaller.SizeOf(value.DhcpEnabled.Value))) +
            /* Compute size for DhcpServerAddress.*/
            (1 + (value.DhcpServerAddress == null ? 0 : StringMarshaller.SizeOf(value.DhcpServerAddress))) +
            /* Compute size for Address.*/
            (1 + (value.Address == null ? 0 : StringMarshaller.SizeOf(value.Address))) +
            /* Compute size for SubnetPrefixLength.*/
            (1 + (value.SubnetPrefixLength == null ? 0 : StringMarshaller.SizeOf(value.SubnetPrefixLength))) +
            /* Compute size for LinkLocalAddress.*/
            (1 + (value.LinkLocalAddress == null ? 0 : StringMarshaller.SizeOf(value.LinkLocalAddress))) +
            /* Compute size for AddressByRouterAdvertisment.*/
            (1 + (value.AddressByRouterAdvertisment == null ? 0 : StringMarshaller.SizeOf(value.AddressByRouterAdvertisment))) +
            /* Compute size for DnsServers.*/
            (1 + (value.DnsServers == null ? 0 : DnsServerListMarshaller.SizeOf(value.DnsServers))) +
            /* Compute size for WinsServers.*/
            (1 + (value.WinsServers == null ? 0 : WinsServerListMarshaller.SizeOf(value.WinsServers))) +
            /* Compute size for Gateway.*/
            (1 + (value.Gateway == null ? 0 : StringMarshaller.SizeOf(value.Gateway)));
        }
        /// <summary>
        /// The connection handler reaches every inner marshaller, while brokers go only to the DNS
        /// and WINS list marshallers.
        /// </summary>
        public static void Encode(BinaryWriter toSend, IpV6Settings item,ConnectionHandler ch,IInterfaceBrokers brokers)
        {
            // Encoding DhcpEnabled.
            bool? local = item.DhcpEnabled;
            // The presence flag is written even for absent fields, so every encoded value carries
            // exactly nine flag bytes whatever its contents.
            toSend.Write(local != null);
            if (local != null)
            {
                BoolMarshaller.Encode(toSend, local.Value, ch);
            }

            // Encoding DhcpServerAddress.
            string local_ = item.DhcpServerAddress;
            toSend.Write(local_ != null);
            if (local_ != null)
            {
                StringMarshaller.Encode(toSend, local_, ch);
            }

            // Encoding Address.
            string local_2 = item.Address;
            toSend.Write(local_2 != null);
            if (local_2 != null)
            {
                StringMarshaller.Encode(toSend, local_2, ch);
            }

            // Encoding SubnetPrefixLength.
            string local_3 = item.SubnetPrefixLength;
            toSend.Write(local_3 != null);
            if (local_3 != null)
            {
                // SubnetPrefixLength is held and sent as a string through StringMarshaller, not as
                // a number, so Decode gets it back as a string too.
                StringMarshaller.Encode(toSend, local_3, ch);
            }

            // Encoding LinkLocalAddress.
            string local_4 = item.LinkLocalAddress;
            toSend.Write(local_4 != null);
            if (local_4 != null)
            {
                StringMarshaller.Encode(toSend, local_4, ch);
            }

            // Encoding AddressByRouterAdvertisment.
            string local_5 = item.AddressByRouterAdvertisment;
            toSend.Write(local_5 != null);
            if (local_5 != null)
            {
                StringMarshaller.Encode(toSend, local_5, ch);
            }

            // Encoding DnsServers.
            List<string> local_6 = item.DnsServers;
            toSend.Write(local_6 != null);
            if (local_6 != null)
            {
                DnsServerListMarshaller.Encode(toSend, local_6, ch, brokers);
            }

            // Encoding WinsServers.
            List<string> local_7 = item.WinsServers;
            toSend.Write(local_7 != null);
            if (local_7 != null)
            {
                WinsServerListMarshaller.Encode(toSend, local_7, ch, brokers);
            }

            // Encoding Gateway.
            string local_8 = item.Gateway;
            // Gateway is written after the server lists here. Moving it to match the IPv4 layout
            // would make Decode read the wrong bytes unless Decode and SizeOf move it too.
            toSend.Write(local_8 != null);
            if (local_8 != null)
            {
                StringMarshaller.Encode(toSend, local_8, ch);
            }
        }
        /// <summary>
        /// Rebuilds the settings by reading each flag, where any nonzero byte counts as true, and
        /// decoding the value only when the flag is set.
        /// </summary>
        public static IpV6Settings Decode(BinaryReader data,ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // Fields with a false flag are not assigned and keep this new instance's starting
            // values.
            IpV6Settings value = new IpV6Settings();
            // Deserializing DhcpEnabled.
            if (data.ReadBoolean())
            {
                bool local = BoolMarshaller.Decode(data, ch);
                value.DhcpEnabled = local;
            }

            // Deserializing DhcpServerAddress.
            if (data.ReadBoolean())
            {
                string local_ = StringMarshaller.Decode(data, ch);
                value.DhcpServerAddress = local_;
            }

            // Deserializing Address.
            if (data.ReadBoolean())
            {
                string local_2 = StringMarshaller.Decode(data, ch);
                value.Address = local_2;
            }

            // Deserializing SubnetPrefixLength.
            if (data.ReadBoolean())
            {
                string local_3 = StringMarshaller.Decode(data, ch);
                value.SubnetPrefixLength = local_3;
            }

            // Deserializing LinkLocalAddress.
            if (data.ReadBoolean())
            {
                string local_4 = StringMarshaller.Decode(data, ch);
                value.LinkLocalAddress = local_4;
            }

            // Deserializing AddressByRouterAdvertisment.
            if (data.ReadBoolean())
            {
                string local_5 = StringMarshaller.Decode(data, ch);
                value.AddressByRouterAdvertisment = local_5;
            }

            // Deserializing DnsServers.
            if (data.ReadBoolean())
            {
                // An encoded empty list has a true flag, so it comes back as whatever
                // DnsServerListMarshaller returns for it rather than being skipped.
                List<string> local_6 = DnsServerListMarshaller.Decode(data, ch, brokers);
                value.DnsServers = local_6;
            }

            // Deserializing WinsServers.
            if (data.ReadBoolean())
            {
                List<string> local_7 = WinsServerListMarshaller.Decode(data, ch, brokers);
                value.WinsServers = local_7;
            }

            // Deserializing Gateway.
            if (data.ReadBoolean())
            {
                string local_8 = StringMarshaller.Decode(data, ch);
                value.Gateway = local_8;
            }
            // The reader is left positioned just after the Gateway field, ready for whatever the
            // caller reads next.
            return value;
        }
    }
}
