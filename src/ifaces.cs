/*
 * Declares the contracts a client uses to configure a controller: certificates, IPsec, firewall,
 * file sharing, network adapter, proxy, NTP, ports, integrity checking and web server settings.
 * ICos is the entry point that hands out settings servers, client sessions and resource providers
 * by name. Long-running operations take a reply-handler object instead of returning a value, so
 * their outcome arrives later through that handler's callback. Change streams use a
 * subscribe/unsubscribe pair that registers an observer under a client name. Synchronous calls
 * return result enums or deliver data through out parameters next to a status.
 */
using System;
namespace Ixvera.IFace.Cosi {

  /// <summary>
  /// Extends the date/time brokers because IDateTimeSettings exchanges
  /// Ixvera.IFace.Datetime.DateTime values. A client of this contract therefore also needs that
  /// broker.
  /// </summary>
  public interface IInterfaceBrokers : Ixvera.IFace.Datetime.IInterfaceBrokers {
    /// <summary>
    /// Exposes the broker for this namespace next to the inherited date/time brokers, so a single
    /// object serves both sets of contracts.
    /// </summary>
    InterfaceBroker Cosi { get; }
  }

  /// <summary>
  /// Unsubscribe receives only the observer and not the client name, so callers should keep the
  /// same observer instance they passed to Subscribe. Every operation that changes certificates
  /// reports its outcome through a handler, not a return value.
  /// </summary>
  public interface ICertificateConfigurator {
    void Subscribe(string clientName, ICertificateNotifications observer);
    void Unsubscribe(ICertificateNotifications observer);
    void GenerateCertificateRequest(ICertificateRequestCreatedResponse replyHandler);
    void InstallSignedIdentityCertificate(string signedCertificateName, IInstallCertificateReplyHandler replyHandler);
    void InstallSelfSignedIdentityCertificate(IInstallSelfSignedCertificateReplyHandler replyHandler);
    void InstallTrustedCertificate(string filePath, IInstallCertificateReplyHandler replyHandler);
    /// <summary>
    /// Trusted certificates are addressed by integer ids both here and in
    /// TrustedCertificatesRemoved, while TrustedCertificatesAdded delivers full Certificate
    /// objects.
    /// </summary>
    void DeleteTrustedCertificates(System.Collections.Generic.List<int> ids, IDeleteTrustedCertificatesReplyHandler replyHandler);
  }

  public interface ICertificateNotifications {
    void TrustedCertificatesAdded(System.Collections.Generic.List<Certificate> addedCertificates);
    void TrustedCertificatesRemoved(System.Collections.Generic.List<int> ids);
  }

  /// <summary>
  /// Only two outcomes exist. Created supplies the path of the request file, and Failed carries no
  /// detail.
  /// </summary>
  public interface ICertificateRequestCreatedResponse {
    void Created(string fullyQualifiedCertificateRequestFile);
    void Failed();
  }

  public interface ICheckPinCodeReplyHandler {
    void Done(CheckPinCodeResult result);
  }

  public interface IControllerHardwareInformation {
    string GetControllerType();
    ProcessorInformation GetProcessorInformation();
    string GetControllerHardwareHash();
    bool HasSecureWipe();
    /// <summary>
    /// Completion arrives through IReplyHandler.Done, which has no arguments, so the caller learns
    /// only that the wipe step finished and not whether it succeeded. HasSecureWipe lets a caller
    /// check whether the feature exists first.
    /// </summary>
    void InitiateSecureWipe(IReplyHandler replyHandler);
  }

  /// <summary>
  /// Each entry point is keyed by a caller-supplied name string.
  /// </summary>
  public interface ICos {
    ISettings GetSettingsServer(string name);
    IServerSession RegisterClient(string name);
    IRipunitsResourceProvider RegisterRipunitsResourceProvider(string clientName);
  }

  /// <summary>
  /// Time zones are exchanged as plain strings, while the date and time use the datetime
  /// namespace's own type rather than System.DateTime.
  /// </summary>
  public interface IDateTimeSettings {
    Ixvera.IFace.Datetime.DateTime GetDateTime();
    void SetDateTime(Ixvera.IFace.Datetime.DateTime dateTime);
    string GetTimeZone();
    void SetTimeZone(string timeZone);
    System.Collections.Generic.List<string> GetAllTimeZones();
  }

  public interface IDeleteTrustedCertificatesReplyHandler {
    void Done(DeleteTrustedCertificatesResult result);
  }

  public interface IEditIPsecReplyHandler {
    void Done(EditIPsecResult result);
  }

  public interface IFilesharingManagement {
    void SetSmbFilesharingEnabled(bool filesharingEnabled);
    void SetWebdavFilesharingEnabled(bool filesharingEnabled);
    /// <summary>
    /// C# requires an out argument to be assigned on every return path, so shareAttributes always
    /// holds some value even when the result reports failure. Check the returned
    /// FilesharingOperationResult before relying on it.
    /// </summary>
    FilesharingOperationResult AddShare(string shareName, System.Collections.Generic.List<string> access, out ShareAttributes shareAttributes);
    FilesharingOperationResult RenameShare(string oldShareName, string newShareName, System.Collections.Generic.List<string> access, out ShareAttributes shareAttributes);
    FilesharingOperationResult SetShareAccess(string shareName, System.Collections.Generic.List<string> access);
    FilesharingOperationResult RemoveShare(string shareName);
    FilesharingOperationResult GetShareList(out System.Collections.Generic.List<ShareAttributes> shareList);
    /// <summary>
    /// Account operations report through FilesharingAccountResult, a separate type from the one
    /// used for share operations.
    /// </summary>
    FilesharingAccountResult CreateFilesharingAccount(string userName, string password);
    FilesharingAccountResult DeleteFilesharingAccount(string userName);
    System.Collections.Generic.List<string> GetFilesharingUserAccounts();
    System.Collections.Generic.List<string> GetReservedAccountNames();
    void SetExecutionDenial(string folderPath);
  }

  public interface IFirewall {
    void EnableRule(FirewallRule rule);
    void DisableRule(FirewallRule rule);
    bool IsRuleEnabled(FirewallRule rule);
    void ModifyRemoteAddress(FirewallRule rule, string remoteAddress);
    void ModifyRemotePort(FirewallRule rule, int port);
    void ModifyLocalPort(FirewallRule rule, int port);
    /// <summary>
    /// Port use is checked per PortDirection, so the same port number can give different answers
    /// for each direction.
    /// </summary>
    bool IsPortInUse(int port, PortDirection direction);
  }

  /// <summary>
  /// Rule edits and validation run asynchronously through reply handlers, whereas the global
  /// switches and modes are synchronous get/set pairs. DeleteRules uses the argument-free
  /// IReplyHandler, so it reports completion but no result.
  /// </summary>
  public interface IIPsecConfigurator {
    void Subscribe(string clientName, IIPsecNotifications observer);
    void Unsubscribe(IIPsecNotifications observer);
    void AddRule(IPsecRule ruleToAdd, IEditIPsecReplyHandler replyHandler);
    void UpdateRule(IPsecRule ruleToUpdate, IEditIPsecReplyHandler replyHandler);
    void DeleteRules(System.Collections.Generic.List<int> ids, IReplyHandler replyHandler);
    void Validate(IPsecRule ruleToTest, IValidateIPsecReplyHandler replyHandler);
    void SetIPsecEnabled(bool enabled);
    bool GetIPsecEnabled();
    void SetHttpsExemptionEnabled(bool enabled);
    bool GetHttpsExemptionEnabled();
    void SetNeighbourDiscoveryExemptionEnabled(bool enabled);
    bool GetNeighbourDiscoveryExemptionEnabled();
    void SetIcmpExemptionEnabled(bool enabled);
    bool GetIcmpExemptionEnabled();
    void SetDhcpExemptionEnabled(bool enabled);
    bool GetDhcpExemptionEnabled();
    void SetCipherCategory(IPsecCipherCategory category);
    IPsecCipherCategory GetCipherCategory();
    void SetNatTraversal(IPsecNatTraversal mode);
    IPsecNatTraversal GetNatTraversal();
  }

  public interface IIPsecNotifications {
    void RulesAdded(System.Collections.Generic.List<IPsecRule> addedRules);
    void RuleChanged(IPsecRule changedRule);
    void RulesRemoved(System.Collections.Generic.List<int> ids);
    /// <summary>
    /// Reports the overall IPsec activity as a bool, separate from the per-rule callbacks.
    /// </summary>
    void StateChanged(bool active);
  }

  public interface IInstallCertificateReplyHandler {
    /// <summary>
    /// Reports found and installed counts separately for root, intermediate and identity
    /// certificates. For example, a file with one root and two intermediates of which only the root
    /// is new could report 1 and 2 found but 1 and 0 installed.
    /// </summary>
    void Done(CertificateInstallResult result, int nofFoundRootCertificates, int nofFoundIntermediateCertificates, int nofFoundIdentityCertificates, int nofInstalledRootCertificates, int nofInstalledIntermediateCertificates, int nofInstalledIdentityCertificates);
  }

  public interface IInstallSelfSignedCertificateReplyHandler {
    void Done(CertificateInstallResult result);
  }

  public interface IIntegrityCheck {
    void SetEnabled(bool enable);
    bool GetEnabled();
    bool IsLicensed();
    IntegrityCheckStatus GetIntegrityCheckStatus();
    void DisableOnNextReboot();
  }

  public interface INamespaceReservationConfigurator {
    void AddReservation(NamespaceReservation namespaceReservation);
    void RemoveReservation(NamespaceReservation namespaceReservation);
  }

  public interface INetworkAdapter {
    void Subscribe(string clientName, INetworkStatusNotifications observer);
    void Unsubscribe(INetworkStatusNotifications observer);
    string GetName();
    string GetMacAddress();
    LinkInfo GetLinkInfo();
    void SetLinkInfo(LinkInfo info);
    IpSettings GetIpSettings();
    void SetIpSettings(IpSettings settings);
    void SetIpV6Enabled(bool ipv6Enabled);
    bool GetIpV6Enabled();
    IpV6Settings GetIpV6Settings();
    void SetIpV6Settings(IpV6Settings settings);
    void TestNetworkConnection(string ipAddress, ITestReplies testReply);
    void ValidateDotOneX(ITestReplies testReply);
    void TestLprSubmission(string jobOwner, ITestReplies testReply);
  }

  public interface INetworkSettings {
    INetworkAdapter GetNetworkAdapter();
    /// <summary>
    /// Proxy settings can be read here directly, or pushed to an observer registered through
    /// RegisterProxyObserver.
    /// </summary>
    IProxySettings DeprecatedUntilCawPhaseOutGetProxySettings();
    void RegisterProxyObserver(IProxySettingsNotifications observer);
    PrimaryDnsSuffixSettings GetPrimaryDnsSuffixSettings();
    void SetPrimaryDnsSuffixSettings(PrimaryDnsSuffixSettings settings);
    string GetHostName(bool includeFullyQualifiedDomainName);
    string GetFullyQualifiedDomainName();
    void SetHostName(string hostName);
    bool IsHttpsForced();
    bool IsHttpsEnabled();
  }

  public interface INetworkStatusNotifications {
    void StateChanged(NetworkState state);
  }

  public interface INtp {
    void SetServerName(string servername);
    string GetServerName();
    void SetEnabled(bool enable);
    bool GetEnabled();
    /// <summary>
    /// The boolean verdict comes back as the return value, and a human-readable explanation comes
    /// back through resultMsg.
    /// </summary>
    bool ValidateServer(string serverName, out string resultMsg);
  }

  public interface IPortControl {
    void EnablePort(PortSettings port);
    void DisablePort(PortSettings port);
    System.Collections.Generic.List<PortSettings> GetPorts();
  }

  public interface IPrivateNetworkSettings {
    ControllerProxySettings GetControllerProxySettings();
  }

  public interface IProxySettings {
    bool IsProxyEnabled();
    ProxyTypes GetProxyType();
    string GetProxyName();
    int GetProxyHttpPort();
    bool IsSecuredProxyEnabled();
    string GetSecuredProxyName();
    int GetSecuredProxyPort();
    bool IsProxyAuthorized();
    ProxyAuthTypes GetProxyAuthType();
    string GetProxyAuthUser();
    string GetProxyAuthPwd();
    string GetProxyAuthDomain();
  }

  public interface IProxySettingsNotifications {
    /// <summary>
    /// The update is delivered as a complete IProxySettings instance for the observer to read, not
    /// as individual changed fields.
    /// </summary>
    void NotifyProxySettingsUpdate(IProxySettings update);
  }

  /// <summary>
  /// Enum members take implicit values in declaration order, starting at 0. Inserting or reordering
  /// members changes the number of every member after that point, for any code that stores or sends
  /// these values as integers.
  /// </summary>
  public enum IPsecAuthentication {
    Certificate,
    SharedKey,
    CertificateThenSharedKey,
  }

  public enum IPsecCipherCategory {
    Legacy,
    Compatible,
    Strong,
  }

  public enum IPsecKeyExchange {
    IKEv1,
    IKEv1AndAuthIP,
    IKEv1AndIKEv2,
    IKEv2,
  }

  /// <summary>
  /// For example, Bypass is 0 and RequireInboundAndOutbound is 4, so adding a member before the
  /// last one shifts its value.
  /// </summary>
  public enum IPsecMode {
    Bypass,
    Block,
    RequestInboundAndOutbound,
    RequireInboundAndRequestOutbound,
    RequireInboundAndOutbound,
  }

  public enum IPsecNatTraversal {
    Off,
    ServerBehindNat,
    ClientAndServerBehindNat,
  }

  /// <summary>
  /// Shared by operations that have no result payload, such as DeleteRules and InitiateSecureWipe.
  /// </summary>
  public interface IReplyHandler {
    void Done();
  }

  public interface IResourceInformation {
    System.Collections.Generic.List<ResourceInfo> GetResourceInfo();
  }

  public interface IResourceNotifications {
    void NotifyResourceUpdates(System.Collections.Generic.List<ResourceUpdate> update);
  }

  public interface IRipunitsResourceProvider {
    /// <summary>
    /// Updates are grouped per ripUnitId. A client obtains this provider from
    /// ICos.RegisterRipunitsResourceProvider under its client name.
    /// </summary>
    void SetResourceUpdates(string ripUnitId, System.Collections.Generic.List<ResourceUpdate> update);
  }

  /// <summary>
  /// Ports and the session timeout are plain ints, and the type places no bounds on them.
  /// SetWebServerEnabled is the only setter here that returns a bool, so its result should be
  /// checked.
  /// </summary>
  public interface ISecureChannelConfigurator {
    void SetHttpsPort(int portNumber);
    int GetHttpsPort();
    void SetHttpAlternatePort(int portNumber);
    int GetHttpAlternatePort();
    void SetWebUserSessionTimeout(int timeout);
    int GetWebUserSessionTimeout();
    bool SetWebServerEnabled(bool isEnabled);
    bool GetWebServerEnabled();
  }

}
