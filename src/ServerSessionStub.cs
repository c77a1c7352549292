/*
 * Server-side endpoint that unpacks calls for a session object and runs them on Instance. Receive
 * skips the module byte, reads the function id and switches on it. Each case reads its arguments,
 * frees the request buffer, calls the instance, then sizes, allocates and writes the reply.
 * Interface results are encoded with mBrokers so the marshaller can register a stub and send its
 * id, as WindowsActivationControlMarshaller does, while strings and bools go by value. A
 * remove-ref message lowers the reference count through the connection.
 */
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
    internal class ServerSessionStub : IStub
    {
        private readonly byte mModuleId;
        /// <summary>
        /// Starts at 1; IncreaseReferenceCount adds one per call, and DecreaseReferenceCount
        /// subtracts the amount carried by a remove-ref message.
        /// </summary>
        private int mReferenceCount = 1;
        private readonly ConnectionHandler mConnection;
        /// <summary>
        /// Handed to the marshallers of interface-valued results and observer arguments, so they
        /// can create or look up stubs and proxies.
        /// </summary>
        private readonly IInterfaceBrokers mBrokers;

        /// <summary>
        /// Resolves the module id for "cosi" from the connection once, at construction.
        /// </summary>
        internal ServerSessionStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IServerSession instance)
        {
            mModuleId = ch.GetModuleId(@"cosi");

            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        /// <summary>
        /// The session object that every case in Receive forwards to; it is set once in the
        /// constructor.
        /// </summary>
        internal IServerSession Instance { get; private set; }

        public int Id { get; private set; }

        public object Key { get; private set; }

        public bool LogCall(int methodId)
        {
            return true;
        }

        /// <summary>
        /// Dispatches one request. data holds the module byte, then the function id, then that
        /// function's arguments. The returned stream is the reply, allocated from ch, and data is
        /// freed in every handled case.
        /// </summary>
        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            // Stays null only on the default path; every handled case allocates a reply, even an
            // empty one.
            ByteStream result = null;

            // Read only to move the reader past the module byte to the function id.
            var byteDummy = ByteMarshaller.Decode(data.Reader, ch);
            var functionCode = IntMarshaller.Decode(data.Reader, ch);

            // The cast does not validate the value; ids with no matching case reach the default
            // branch.
            FunctionID functionId = (FunctionID)functionCode;
            // Cases come in three shapes: parameterless getters, getters taking a networkUsage
            // argument, and calls with no result (remove-ref, observer registration,
            // UnregisterClient).
            switch (functionId)
            {
                case FunctionID.SERVERSESSION__REMOVE_REF:
                    {
                        // amount can exceed 1 when the sender batches its references, as
                        // ReplyHandlerProxy does by sending its whole count.
                        var amount = IntMarshaller.Decode(data.Reader, ch);
                        // Routed through the connection together with the interface type, rather
                        // than changing mReferenceCount here.
                        DecreaseReferenceCountLocked(amount);
                        // An empty reply acknowledges the remove-ref.
                        result = ch.Allocate(0);
                        // Freed only after amount has been read, because the reader belongs to
                        // this buffer.
                        ch.Free(data);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_SMART_CARDS_SERVER :
                    {
                        // No arguments follow the function id, so the request buffer is released
                        // before the call.
                        ch.Free(data);

                        var smartCardsServer = Instance.GetSmartCardsServer();
                        int resultSize = 0;
                        // Sized before Allocate so the reply buffer fits exactly what Encode
                        // writes.
                        resultSize += SmartCardsServerMarshaller.SizeOf(smartCardsServer);
                        result = ch.Allocate(resultSize);
                        // Passing ch and mBrokers lets the marshaller register the returned object
                        // as a stub on this connection, so the client receives an id it can call
                        // through.
                        SmartCardsServerMarshaller.Encode(result.Writer, smartCardsServer, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_WINDOWS_ACTIVATION_CONTROL :
                    {
                        ch.Free(data);

                        var windowsActivationControl = Instance.GetWindowsActivationControl();
                        int resultSize = 0;
                        // Returns 4 regardless of the value, so Allocate(4) holds exactly the stub
                        // id that Encode writes next.
                        resultSize += WindowsActivationControlMarshaller.SizeOf(windowsActivationControl);
                        result = ch.Allocate(resultSize);
                        // On the server, this Encode runs GetOrCreateStub keyed by the instance,
                        // so handing out the same object again goes through the same lookup.
                        WindowsActivationControlMarshaller.Encode(result.Writer, windowsActivationControl, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_CONTROLLER_HARDWARE_INFORMATION :
                    {
                        ch.Free(data);

                        var controllerHardwareInformation = Instance.GetControllerHardwareInformation();
                        int resultSize = 0;
                        resultSize += ControllerHardwareInformationMarshaller.SizeOf(controllerHardwareInformation);
                        result = ch.Allocate(resultSize);
                        ControllerHardwareInformationMarshaller.Encode(result.Writer, controllerHardwareInformation, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_DATE_TIME_SETTINGS :
                    {
                        ch.Free(data);

                        var dateTimeSettings = Instance.GetDateTimeSettings();
                        int resultSize = 0;
                        resultSize += DateTimeSettingsMarshaller.SizeOf(dateTimeSettings);
                        result = ch.Allocate(resultSize);
                        DateTimeSettingsMarshaller.Encode(result.Writer, dateTimeSettings, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_FILESHARING_MANAGEMENT :
                    {
                        ch.Free(data);

                        var filesharingManagement = Instance.GetFilesharingManagement();
                        int resultSize = 0;
                        resultSize += FilesharingManagementMarshaller.SizeOf(filesharingManagement);
                        result = ch.Allocate(resultSize);
                        FilesharingManagementMarshaller.Encode(result.Writer, filesharingManagement, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_MASTER_DEVICE_IPADDRESS :
                    {
                        // Arguments must be decoded before Free, since they are read from the
                        // request buffer; this holds for each case that takes networkUsage.
                        var networkUsage = NetworkUsageMarshaller.Decode(data.Reader, ch);
                        ch.Free(data);

                        var result0 = Instance.GetMasterDeviceIpaddress(networkUsage);
                        int resultSize = 0;
                        // A string's size depends on its content, so it is measured from result0
                        // before allocating.
                        resultSize += StringMarshaller.SizeOf(result0);
                        result = ch.Allocate(resultSize);
                        // Strings and bools are written by value, without brokers.
                        StringMarshaller.Encode(result.Writer, result0, ch);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_ADAPTER_IP_V4_SETTINGS :
                    {
                        var networkUsage = NetworkUsageMarshaller.Decode(data.Reader, ch);
                        ch.Free(data);

                        // This is a structured result, so unlike the string cases it passes
                        // mBrokers to Encode.
                        var ipSettings = Instance.GetAdapterIpV4Settings(networkUsage);
                        int resultSize = 0;
                        resultSize += IpSettingsMarshaller.SizeOf(ipSettings);
                        result = ch.Allocate(resultSize);
                        IpSettingsMarshaller.Encode(result.Writer, ipSettings, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_MAC_ADDRESS :
                    {
                        var networkUsage = NetworkUsageMarshaller.Decode(data.Reader, ch);
                        ch.Free(data);

                        // The MAC address comes back as a string and is sized and written the same
                        // way as the IP address string above.
                        var result0 = Instance.GetMacAddress(networkUsage);
                        int resultSize = 0;
                        resultSize += StringMarshaller.SizeOf(result0);
                        result = ch.Allocate(resultSize);
                        StringMarshaller.Encode(result.Writer, result0, ch);
                    }

                    break;

                case FunctionID.SERVERSESSION_IS_LINKSTATUS_UP :
                    {
                        var networkUsage = NetworkUsageMarshaller.Decode(data.Reader, ch);
                        ch.Free(data);

                        // A bool result; its size comes from BoolMarshaller.SizeOf rather than a
                        // literal, which keeps the sizing uniform across cases.
                        var result0 = Instance.IsLinkstatusUp(networkUsage);
                        int resultSize = 0;
                        resultSize += BoolMarshaller.SizeOf(result0);
                        result = ch.Allocate(resultSize);
                        BoolMarshaller.Encode(result.Writer, result0, ch);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_NETWORK_SETTINGS :
                    {
                        ch.Free(data);

                        var networkSettings = Instance.GetNetworkSettings();
                        int resultSize = 0;
                        resultSize += NetworkSettingsMarshaller.SizeOf(networkSettings);
                        result = ch.Allocate(resultSize);
                        // Also encoded with mBrokers; whether NetworkSettings is sent by value or
                        // by stub id is decided by its marshaller.
                        NetworkSettingsMarshaller.Encode(result.Writer, networkSettings, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_PRIVATE_NETWORK_SETTINGS :
                    {
                        ch.Free(data);

                        var privateNetworkSettings = Instance.GetPrivateNetworkSettings();
                        int resultSize = 0;
                        resultSize += PrivateNetworkSettingsMarshaller.SizeOf(privateNetworkSettings);
                        result = ch.Allocate(resultSize);
                        PrivateNetworkSettingsMarshaller.Encode(result.Writer, privateNetworkSettings, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_PORT_CONTROL :
                    {
                        ch.Free(data);

                        var portControl = Instance.GetPortControl();
                        int resultSize = 0;
                        resultSize += PortControlMarshaller.SizeOf(portControl);
                        result = ch.Allocate(resultSize);
                        PortControlMarshaller.Encode(result.Writer, portControl, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_RESOURCE_INFORMATION :
                    {
                        ch.Free(data);

                        var resourceInformation = Instance.GetResourceInformation();
                        int resultSize = 0;
                        resultSize += ResourceInformationMarshaller.SizeOf(resourceInformation);
                        result = ch.Allocate(resultSize);
                        ResourceInformationMarshaller.Encode(result.Writer, resourceInformation, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_USB_CONTROL :
                    {
                        ch.Free(data);

                        var usbControl = Instance.GetUsbControl();
                        int resultSize = 0;
                        resultSize += UsbControlMarshaller.SizeOf(usbControl);
                        result = ch.Allocate(resultSize);
                        UsbControlMarshaller.Encode(result.Writer, usbControl, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_SERVICE_CONTROL :
                    {
                        ch.Free(data);

                        var serviceControl = Instance.GetServiceControl();
                        int resultSize = 0;
                        resultSize += ServiceControlMarshaller.SizeOf(serviceControl);
                        result = ch.Allocate(resultSize);
                        ServiceControlMarshaller.Encode(result.Writer, serviceControl, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_REGISTER_RESOURCE_OBSERVER :
                    {
                        // Decoded with mBrokers from the request, like other interface values; the
                        // marshaller decides whether a proxy or a local instance is returned.
                        var resourceNotifications = ResourceNotificationsMarshaller.Decode(data.Reader, ch, mBrokers);
                        ch.Free(data);

                        Instance.RegisterResourceObserver(resourceNotifications);
                        int resultSize = 0;
                        // resultSize stays 0 because RegisterResourceObserver returns nothing to
                        // marshal.
                        result = ch.Allocate(resultSize);
                    }

                    break;

                case FunctionID.SERVERSESSION_REGISTER_USB_DRIVE_OBSERVER :
                    {
                        // Handled like the resource observer: decoded with mBrokers before Free,
                        // then registered, with an empty reply.
                        var usbDriveNotifications = UsbDriveNotificationsMarshaller.Decode(data.Reader, ch, mBrokers);
                        ch.Free(data);

                        Instance.RegisterUsbDriveObserver(usbDriveNotifications);
                        int resultSize = 0;
                        result = ch.Allocate(resultSize);
                    }

                    break;

                case FunctionID.SERVERSESSION_IS_ENGINE_COMMAND_INTERFACE_UP :
                    {
                        ch.Free(data);

                        // Unlike the networkUsage cases, this bool query takes no arguments, so
                        // data is freed first.
                        var result0 = Instance.IsEngineCommandInterfaceUp();
                        int resultSize = 0;
                        resultSize += BoolMarshaller.SizeOf(result0);
                        result = ch.Allocate(resultSize);
                        BoolMarshaller.Encode(result.Writer, result0, ch);
                    }

                    break;

                case FunctionID.SERVERSESSION_UNREGISTER_CLIENT :
                    {
                        ch.Free(data);

                        Instance.UnregisterClient();
                        int resultSize = 0;
                        // A zero-size reply; the caller learns only that the call completed.
                        result = ch.Allocate(resultSize);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_FIREWALL_CONTROL :
                    {
                        ch.Free(data);

                        var firewall = Instance.GetFirewallControl();
                        int resultSize = 0;
                        resultSize += FirewallMarshaller.SizeOf(firewall);
                        result = ch.Allocate(resultSize);
                        FirewallMarshaller.Encode(result.Writer, firewall, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_WEB_SERVER_CONTROL :
                    {
                        ch.Free(data);

                        var webServer = Instance.GetWebServerControl();
                        int resultSize = 0;
                        resultSize += WebServerMarshaller.SizeOf(webServer);
                        result = ch.Allocate(resultSize);
                        WebServerMarshaller.Encode(result.Writer, webServer, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_I_PSEC_CONFIGURATOR :
                    {
                        ch.Free(data);

                        var iPsecConfigurator = Instance.GetIPsecConfigurator();
                        int resultSize = 0;
                        resultSize += IPsecConfiguratorMarshaller.SizeOf(iPsecConfigurator);
                        result = ch.Allocate(resultSize);
                        IPsecConfiguratorMarshaller.Encode(result.Writer, iPsecConfigurator, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_NAMESPACE_RESERVATION_CONFIGURATOR :
                    {
                        ch.Free(data);

                        var namespaceReservationConfigurator = Instance.GetNamespaceReservationConfigurator();
                        int resultSize = 0;
                        resultSize += NamespaceReservationConfiguratorMarshaller.SizeOf(namespaceReservationConfigurator);
                        result = ch.Allocate(resultSize);
                        NamespaceReservationConfiguratorMarshaller.Encode(result.Writer, namespaceReservationConfigurator, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_NTP_CONTROL :
                    {
                        ch.Free(data);

                        var ntp = Instance.GetNtpControl();
                        int resultSize = 0;
                        resultSize += NtpMarshaller.SizeOf(ntp);
                        result = ch.Allocate(resultSize);
                        NtpMarshaller.Encode(result.Writer, ntp, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_INTEGRITY_CHECK_CONTROL :
                    {
                        ch.Free(data);

                        var integrityCheck = Instance.GetIntegrityCheckControl();
                        int resultSize = 0;
                        resultSize += IntegrityCheckMarshaller.SizeOf(integrityCheck);
                        result = ch.Allocate(resultSize);
                        IntegrityCheckMarshaller.Encode(result.Writer, integrityCheck, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_SECURE_CHANNEL_CONFIGURATOR :
                    {
                        ch.Free(data);

                        var secureChannelConfigurator = Instance.GetSecureChannelConfigurator();
                        int resultSize = 0;
                        resultSize += SecureChannelConfiguratorMarshaller.SizeOf(secureChannelConfigurator);
                        result = ch.Allocate(resultSize);
                        SecureChannelConfiguratorMarshaller.Encode(result.Writer, secureChannelConfigurator, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_CERTIFICATE_CONFIGURATOR :
                    {
                        ch.Free(data);

                        var certificateConfigurator = Instance.GetCertificateConfigurator();
                        int resultSize = 0;
                        resultSize += CertificateConfiguratorMarshaller.SizeOf(certificateConfigurator);
                        result = ch.Allocate(resultSize);
                        CertificateConfiguratorMarshaller.Encode(result.Writer, certificateConfigurator, ch, mBrokers);
                    }

                    break;

                case FunctionID.SERVERSESSION_IS_LOGIN_REQUIRED_TO_VIEW_SETTINGS :
                    {
                        ch.Free(data);

                        var result0 = Instance.IsLoginRequiredToViewSettings();
                        int resultSize = 0;
                        resultSize += BoolMarshaller.SizeOf(result0);
                        result = ch.Allocate(resultSize);
                        BoolMarshaller.Encode(result.Writer, result0, ch);
                    }

                    break;

                case FunctionID.SERVERSESSION_GET_CODEMETER_SERVER_ENABLED :
                    {
                        ch.Free(data);

                        // A parameterless bool query, encoded the same way as
                        // IsEngineCommandInterfaceUp.
                        var result0 = Instance.GetCodemeterServerEnabled();
                        int resultSize = 0;
                        resultSize += BoolMarshaller.SizeOf(result0);
                        result = ch.Allocate(resultSize);
                        BoolMarshaller.Encode(result.Writer, result0, ch);
                    }

                    break;

                default:
                    // result stays null on this path.
                    Dus.Fatal(@"Unsupported method: " + functionCode);
                    break;
            }

            return result;
        }

        public void IncreaseReferenceCount()
        {
            // Adds one reference; the matching decrease arrives as the amount in a remove-ref
            // message.
            mReferenceCount += 1;
        }

        public int DecreaseReferenceCount(int amount)
        {
            // Returns the remaining count. For example, a count of 1 and an amount of 1 leaves 0,
            // and going below 0 trips the assert.
            mReferenceCount -= amount;
            Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }

        private void DecreaseReferenceCountLocked(int amount)
        {
            // Called from the remove-ref case with the amount taken from the message.
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IServerSession));
        }
    }
}
