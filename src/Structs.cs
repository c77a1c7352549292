/*
 * Plain property bags with public getters and setters and no logic; the Decode methods of the
 * marshallers fill them and the Encode methods read them. Nesting follows the properties, as when
 * ExtendedCertificate holds a Certificate and lists of other records. Reference-type properties
 * start as null on a new instance. The Decode methods shown assign every field they read, except
 * that IPsecRuleMarshaller leaves PreSharedKey unset when its flag is false.
 */
using System.Collections.Generic;

namespace Ixvera.IFace.Cosi {
  /// <summary>
  /// The records that the service's calls carry. Each marshaller writes the fields in its own
  /// order; a nullable field is optional on the wire.
  /// </summary>
  public class SettingItem {
    public string Key { get; set; }
    public string Value { get; set; }
  }

  /// <summary>
  /// The ISettings implementation in Program never produces one, because its GetPossibleValues
  /// throws NotSupportedException.
  /// </summary>
  public class PossibleValues {
    public List<string> SubKeys { get; set; }
    public List<List<string>> Values { get; set; }
  }

  public class ResourceInfo {
    public Resource ResourceName { get; set; }
    /// <summary>
    /// This property is nullable, unlike ResourceName, so a ResourceInfo can lack a file system
    /// while still naming its resource; FileSystemMarshaller itself handles only non-null values.
    /// </summary>
    public FileSystem? FileSystem { get; set; }
    public double TotalSize { get; set; }
    public double FreeSize { get; set; }
  }

  public class ResourceUpdate {
    public Resource ResourceName { get; set; }
    public ResourceStatus Status { get; set; }
  }

  public class IpSettings {
    /// <summary>
    /// DhcpEnabled is a nullable bool, so it can be left unset as a state distinct from false.
    /// </summary>
    public bool? DhcpEnabled { get; set; }
    public string Address { get; set; }
    public string SubnetMask { get; set; }
    public string Gateway { get; set; }
    public List<string> DnsServers { get; set; }
    public List<string> WinsServers { get; set; }
  }

  public class IpV6Settings {
    public bool? DhcpEnabled { get; set; }
    public string DhcpServerAddress { get; set; }
    public string Address { get; set; }
    public string SubnetPrefixLength { get; set; }
    public string LinkLocalAddress { get; set; }
    public string AddressByRouterAdvertisment { get; set; }
    public List<string> DnsServers { get; set; }
    public List<string> WinsServers { get; set; }
    public string Gateway { get; set; }
  }

  public class LinkInfo {
    public LinkSpeed Speed { get; set; }
    public LinkDuplex Duplex { get; set; }
  }

  public class PrimaryDnsSuffixSettings {
    public string PrimaryDnsSuffix { get; set; }
    public bool? DnsSuffixFollowsDomain { get; set; }
  }

  public class SmartCardTestResult {
    public string ReaderId { get; set; }
    public string ReaderName { get; set; }
    public ProcessCardResult? CardStatus { get; set; }
    public string CardName { get; set; }
    public string CardAtr { get; set; }
    /// <summary>
    /// Each entry nests a Certificate plus two lists, which ExtendedCertificateMarshaller writes in
    /// that order.
    /// </summary>
    public List<ExtendedCertificate> Certificates { get; set; }
  }

  public class NfcCardTestResult {
    public string ReaderId { get; set; }
    public string ReaderName { get; set; }
    public ProcessCardResult? CardStatus { get; set; }
    public string CardName { get; set; }
    public string CardAtr { get; set; }
    public string RawUid { get; set; }
    public string FormattedUid { get; set; }
  }

  public class SubjectAlternativeName {
    public SubjectAlternativeNameType Type { get; set; }
    public string Value { get; set; }
  }

  /// <summary>
  /// The declared order matches the wire order in CertificateMarshaller, but only that marshaller
  /// fixes the order on the wire, not this declaration.
  /// </summary>
  public class Certificate {
    public int Id { get; set; }
    public string Hash { get; set; }
    public string Subject { get; set; }
    public CertificateType Type { get; set; }
    public SigningAlgorithm SigningAlgorithm { get; set; }
    public List<CertificatePurpose> Purposes { get; set; }
    public List<SubjectAlternativeName> SubjectAlternativeNames { get; set; }
  }

  public class CertificateChainDetail {
    public string Subject { get; set; }
    public CertificateChainStatus Status { get; set; }
  }

  public class ExtendedCertificate {
    public Certificate Certificate { get; set; }
    public List<SmartCardLoginProblem> LoginProblems { get; set; }
    public List<CertificateChainDetail> ChainDetails { get; set; }
  }

  public class WindowsActivationPhoneNumber {
    public string PhoneNumber { get; set; }
    public WindowsActivationPhoneNumberRemark? Remark { get; set; }
  }

  public class WindowsActivationCountryPhoneNumbers {
    public Country Country { get; set; }
    public List<WindowsActivationPhoneNumber> PhoneNumbers { get; set; }
  }

  public class IPsecRule {
    public int Id { get; set; }
    public string Name { get; set; }
    public string RemoteAddress { get; set; }
    public IPsecMode Mode { get; set; }
    public IPsecAuthentication Authentication { get; set; }
    public IPsecKeyExchange KeyExchange { get; set; }
    /// <summary>
    /// This is the one field shown travelling behind a presence flag: null is sent as a lone false
    /// byte and decodes back to null.
    /// </summary>
    public string PreSharedKey { get; set; }
  }

  public class ShareAttributes {
    public string Name { get; set; }
    public string Path { get; set; }
    public List<string> Access { get; set; }
  }

  public class PortSettings {
    /// <summary>
    /// The record places no range limit on Number.
    /// </summary>
    public int Number { get; set; }
    public ProtocolType Protocol { get; set; }
  }

  public class NamespaceReservation {
    public string Url { get; set; }
    public AccountName Account { get; set; }
  }

  public class ProcessorInformation {
    public string Name { get; set; }
    public int NumberOfCores { get; set; }
  }

  public class ControllerProxySettings {
    /// <summary>
    /// Enabled is a plain bool, not nullable like DhcpEnabled, and its marshaller writes the name
    /// and port whatever its value.
    /// </summary>
    public bool Enabled { get; set; }
    public string ProxyName { get; set; }
    public int ProxyPort { get; set; }
  }
}
