/*
 * Declares the session interface that serves as the entry point to the controller's services. Its
 * getter methods hand out separate control interfaces for smart cards, activation, date and time,
 * networking, ports, USB, services, the firewall, IPsec, certificates and more. The per-adapter
 * queries for IP address, IPv4 settings, MAC address and link state each take a NetworkUsage that
 * names which network role is asked about. Observers for resource and USB drive changes are
 * registered here too, and the session also declares UnregisterClient.
 */
namespace Ixvera.IFace.Cosi {
    public interface IServerSession {
        ISmartCardsServer GetSmartCardsServer();

        IWindowsActivationControl GetWindowsActivationControl();

        IControllerHardwareInformation GetControllerHardwareInformation();

        IDateTimeSettings GetDateTimeSettings();

        IFilesharingManagement GetFilesharingManagement();

        string GetMasterDeviceIpaddress(NetworkUsage usage);

        IpSettings GetAdapterIpV4Settings(NetworkUsage usage);

        string GetMacAddress(NetworkUsage usage);

        bool IsLinkstatusUp(NetworkUsage usage);

        INetworkSettings GetNetworkSettings();

        IPrivateNetworkSettings GetPrivateNetworkSettings();

        IPortControl GetPortControl();

        IResourceInformation GetResourceInformation();

        IUsbControl GetUsbControl();

        IServiceControl GetServiceControl();

        void RegisterResourceObserver(IResourceNotifications observer);

        void RegisterUsbDriveObserver(IUsbDriveNotifications observer);

        bool IsEngineCommandInterfaceUp();

        void UnregisterClient();

        IFirewall GetFirewallControl();

        IWebServer GetWebServerControl();

        IIPsecConfigurator GetIPsecConfigurator();

        INamespaceReservationConfigurator GetNamespaceReservationConfigurator();

        INtp GetNtpControl();

        IIntegrityCheck GetIntegrityCheckControl();

        ISecureChannelConfigurator GetSecureChannelConfigurator();

        ICertificateConfigurator GetCertificateConfigurator();

        bool IsLoginRequiredToViewSettings();

        bool GetCodemeterServerEnabled();
    }

    public enum NetworkUsage {
        Customer,
        EngineCmd,
        Service,
        RipunitDatapath,
        RipunitCmd,
    }

    /// <summary>
    /// Members are declared from Unknown upward, so the default value 0 is Unknown rather than
    /// Normal.
    /// </summary>
    public enum ResourceStatus {
        Unknown,
        Normal,
        Low,
        Critical,
    }

    public enum WindowsActivationPhoneNumberRemark {
        Tokio,
        MoscowRussia,
    }
}
