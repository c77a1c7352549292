/*
 * Declares the enums the COSI interface works with: account names, certificate install, purpose,
 * type and chain status, PIN and DotOneX check outcomes, IPsec edit and file-sharing results, file
 * systems, countries and a long catalogue of firewall rules. None of them sets explicit values, so
 * every member takes its position as its number, starting at 0. The default value of each enum is
 * therefore its first member. Reordering, inserting or removing a member changes the number of
 * every later one, while members appended at the end leave existing numbers as they are.
 */
namespace Ixvera.IFace.Cosi {
	/// <summary>
	/// NETWORKUSER is the only member, so it is both value 0 and the default.
	/// </summary>
	public enum AccountName {
		NETWORKUSER
	}

	/// <summary>
	/// Members run from NoError at 0 to HasNotSupportedCriticalExtension at 25; because NoError
	/// comes first, an unassigned CertificateChainStatus reads as NoError.
	/// </summary>
	public enum CertificateChainStatus {
		NoError,
		NotTimeValid,
		NotTimeNested,
		Revoked,
		NotSignatureValid,
		NotValidForUsage,
		UntrustedRoot,
		RevocationStatusUnknown,
		Cyclic,
		InvalidExtension,
		InvalidPolicyConstraints,
		InvalidBasicConstraints,
		InvalidNameConstraints,
		HasNotSupportedNameConstraint,
		HasNotDefinedNameConstraint,
		HasNotPermittedNameConstraint,
		HasExcludedNameConstraint,
		PartialChain,
		CtlNotTimeValid,
		CtlNotSignatureValid,
		CtlNotValidForUsage,
		HasWeakSignature,
		OfflineRevocation,
		NoIssuanceChainPolicy,
		ExplicitDistrust,
		HasNotSupportedCriticalExtension,
	}

	/// <summary>
	/// Success is 0, Failed 1 and FailedInvalidFile 2, so a default-initialized result reads as
	/// Success and a failure must be set explicitly.
	/// </summary>
	public enum CertificateInstallResult {
		Success,
		Failed,
		FailedInvalidFile,
	}

	/// <summary>
	/// ServerAuthentication is 0, ClientAuthentication 1 and SmartCardLogon 2;
	/// CertificatePurposeListMarshaller carries lists of these values.
	/// </summary>
	public enum CertificatePurpose {
		ServerAuthentication,
		ClientAuthentication,
		SmartCardLogon,
	}

	/// <summary>
	/// Root is 0, Intermediate 1 and Identity 2.
	/// </summary>
	public enum CertificateType {
		Root,
		Intermediate,
		Identity,
	}

	/// <summary>
	/// PinValid is 0, so an unassigned result counts as a valid PIN; the three other outcomes take
	/// the values 1 to 3.
	/// </summary>
	public enum CheckPinCodeResult {
		PinValid,
		PinInvalid,
		CardBlocked,
		CardNotFound,
	}

	/// <summary>
	/// There are 47 members, numbered in the order shown rather than alphabetically: Jp is 0, Sk
	/// opens the second line at 29 and My is 46.
	/// </summary>
	public enum Country {
		Jp, Au, Nz, Us, Ca, Ar, At, Be, Bg, Hr, Cy, Cz, Dk, Ee, Fi, Fr, De, Gr, Hu, Ie, It, Lv, Lt, Lu, Mt, Nl, Pl, Pt, Ro,
		Sk, Si, Es, Se, Gb, Ch, No, Li, Is, Ru, By, Kz, Kr, Cn, Tw, In, Ph, My
	}

	/// <summary>
	/// There are only two outcomes: Success is 0 and SomeInUse is 1.
	/// </summary>
	public enum DeleteTrustedCertificatesResult {
		Success, SomeInUse
	}

	/// <summary>
	/// The five methods are numbered 0 to 4, with the two Ascomputer members first and the three
	/// Asuser members after them.
	/// </summary>
	public enum DotOneXMethod {
		AscomputerEapTls,
		AscomputerPeapWithEapTls,
		AsuserEapTls,
		AsuserPeapWithEapTls,
		AsuserPeapWithMschapv2
	}

	/// <summary>
	/// The two success members, OkAsComputer at 0 and OkAsUser at 1, come first; every failure
	/// member is 2 or higher, up to FailedMissingUsernameOrPassword at 9.
	/// </summary>
	public enum DotOneXValidateResult {
		OkAsComputer,
		OkAsUser,
		FailedMissingHardwareSupport,
		FailedNoTrustedCertificates,
		FailedNoIdentityCertificate,
		FailedNoClientAuthenticationInIdentityCertificate,
		FailedNoDnsInIdentityCertificate,
		FailedUpnInIdentityCertificate,
		FailedNoUpnInIdentityCertificate,
		FailedMissingUsernameOrPassword
	}

	/// <summary>
	/// Success is 0, and the four failures follow as 1 to 4 in the order shown.
	/// </summary>
	public enum EditIPsecResult {
		Success,
		FailedRuleNotFound,
		FailedInvalidRuleParameters,
		FailedInvalidCertificateId,
		FailedInvalidEndPointFormat
	}

	/// <summary>
	/// Ntfs is 0 and Fat32 is 1.
	/// </summary>
	public enum FileSystem {
		Ntfs,
		Fat32
	}

	/// <summary>
	/// Ok is 0, NotEnabled 1, FailedReservedAccount 2 and FailedOtherError 3.
	/// </summary>
	public enum FilesharingAccountResult {
		Ok, NotEnabled, FailedReservedAccount, FailedOtherError
	}

	/// <summary>
	/// There are eight outcomes, from Ok at 0 to FailedOtherError at 7, with the specific failure
	/// cases in between.
	/// </summary>
	public enum FilesharingOperationResult {
		Ok,
		NotEnabled,
		Exists,
		AccessDenied,
		InvalidName,
		InvalidUser,
		InvalidDirectory,
		FailedOtherError
	}

	/// <summary>
	/// The 170 members are numbered 0 to 169 by position, from CodeMeterOut to UniFlowOutHttps.
	/// Rules appended after UniFlowOutHttps keep every existing number, while an insertion anywhere
	/// earlier shifts all later rules by one.
	/// </summary>
	public enum FirewallRule {
		CodeMeterOut,
		CodeMeterPort1Out,
		CodeMeterPort2Out,
		JmfOut,
		LdapAaOut,
		CldapOut,
		KerberosOut,
		RevocationCheckOut,
		NipIgmpOut,
		NipTcpOut,
		NipTftpDPOut,
		NipUdpOut,
		RdpOut,
		RemoteServiceOut,
		SnmpOut,
		SnmpTrapOut,
		TeamViewerOut,
		TeamViewerServiceOut,
		WSDiscoveryOut,
		WSEventRelatedOut,
		AuditlogUdpOut,
		AuditlogTcpOut,
		NetworkDiscoveryLlmnrUdpIn,
		NetworkDiscoveryLlmnrUdpReplyOut,
		FileAndPrinterSharingLlmnrUdpAllOut,
		FileAndPrinterSharingNbDatagramAllOut,
		FileAndPrinterSharingNbNameAllOut,
		FileAndPrinterSharingNbSessionAllOut,
		FileAndPrinterSharingSmbAllOut,
		ActiveFtpClientS2FIn,
		CodemeterIn,
		IppIn,
		LpdIn,
		JmfIn,
		NipIgmpIn,
		NipMulticastIn,
		NipTftpsIn,
		Rdp1In,
		Rdp2In,
		SmbIn,
		SnmpIn,
		SocketPrintingIn,
		TransactionPrintingIpdsIn,
		TransactionPrintingPclIn,
		WSDiscoveryIn,
		WSEventRelatedIn,
		FileAndPrinterSharingNbDatagramAllIn,
		FileAndPrinterSharingNbNameAllIn,
		FileAndPrinterSharingNbSessionAllIn,
		FileAndPrinterSharingSmbAllIn,
		FmvlDllPortBcdeOut,
		CanonAccesorIn,
		CanonAccesorOut,
		CanonOrangeBlueActiveFtpServerIn,
		IcmpV4EchoRequestIn,
		IcmpV6EchoRequestIn,
		CoreNetworkingMulticastListenerDoneIcmpv6In,
		CoreNetworkingMulticastListenerQueryIcmpv6In,
		CoreNetworkingMulticastListenerReportIcmpv6In,
		CoreNetworkingMulticastListenerReportv2Icmpv6In,
		CoreNetworkingNeighborDiscoveryAdvertisementIcmpv6In,
		CoreNetworkingNeighborDiscoverySolicitationIcmpv6In,
		CoreNetworkingRouterSolicitationIcmpv6In,
		CoreNetworkingDhcpIn,
		CoreNetworkingDhcpV6In,
		CoreNetworkingDnsOut,
		CoreNetworkingDhcpOut,
		CoreNetworkingDhcpforIPv6Out,
		CoreNetworkingIPv6Out,
		OmappOut,
		SdsVncOut,
		CoreNetworkingMulticastListenerDoneIcmpv6Out,
		CoreNetworkingMulticastListenerQueryIcmpv6Out,
		CoreNetworkingMulticastListenerReportIcmpv6Out,
		CoreNetworkingMulticastListenerReportv2Icmpv6Out,
		CoreNetworkingNeighborDiscoveryAdvertisementIcmpv6Out,
		CoreNetworkingNeighborDiscoverySolicitationIcmpv6Out,
		CoreNetworkingRouterSolicitationIcmpv6Out,
		FileandPrinterSharingEchoRequestIcmpv4Out,
		FileandPrinterSharingEchoRequestIcmpv6Out,
		InternalDnsServerUdpOut,
		InternalDnsServerUdpIn,
		InternalDhcpServerUdpIn,
		InternalDhcpServerUdpOut,
		ERdsIn,
		CanonWebProxyIn,
		CanonWebProxyOut,
		EswCslIn,
		EswFtpIn,
		EswSocketloggerIn,
		EswSocketloggerOut,
		LogServerIn,
		LogServerOut,
		UsageLoggingIn,
		UsageLoggingOut,
		IbsToEngineOut,
		DvcprxTcpIn,
		DvcprxUdpIn,
		DvcprxAllOut,
		EswCslNiagaraIn,
		CeiAdapterDatapathTcpIn,
		CeiAdapterTransferTcpIn,
		CeiAdapterMainnodeTcpIn,
		EngineTftpIn,
		EngineTftpOut,
		BlockInternalTrafficToCustomerLan1Out,
		BlockInternalTrafficToCustomerLan2Out,
		CtrlsvcTcpLogserverLocationOut,
		CtrlsvcTcpFlogserverLocationOut,
		DripRrsIn,
		DripRrsOut,
		DripRrcIn,
		DripRrcOut,
		DripPfetpTraceServerIn,
		DripPfetpTraceClientOut,
		DripPfetpSamServerIn,
		DripPfetpSamClientOut,
		DripPfeSMBMapPdlShareOut,
		DripPfeSMBProvidePdlShareIn,
		DiagcIn,
		DiagcOut,
		EnginemodeIn,
		EnginemodeOut,
		FtpServerOut,
		FtpServerIn,
		FileAndPrinterSharingScan2SmbNbDatagramOut,
		FileAndPrinterSharingScan2SmbNbNameOut,
		FileAndPrinterSharingScan2SmbNbSessionOut,
		FileAndPrinterSharingScan2SmbSmbOut,
		FileAndPrinterSharingScan2SmbNbDatagramIn,
		FileAndPrinterSharingScan2SmbNbNameIn,
		FileAndPrinterSharingScan2WebDAVHTTPIn,
		FileAndPrinterSharingScan2WebDAVHTTPOut,
		FileAndPrinterSharingScan2WebDAVHTTPSIn,
		FileAndPrinterSharingScan2WebDAVHTTPSOut,
		BlockNetBIOSTrafficIn,
		BlockNetBIOSTrafficOut,
		NTPIn,
		NTPOut,
		FileExporterOut,
		CanonMatOut,
		SocketPrintingIhIn,
		CodeMeterRuntimeServerIn,
		WebServerIISHttpIn,
		WebServerIISHttpsIn,
		AutoLogUploadIn,
		AutoLogUploadOut,
		ComServerIn,
		BlockOutboundCortana,
		RobinConnectionOut,
		PemIn,
		PemOut,
		DmmsWfIn,
		DmmsWfOut,
		EpcGacIn,
		EpcGacOut,
		UiModelIn,
		UiModelOut,
		SdsEswFaicIn,
		SdsEswFaicOut,
		Diagc2In,
		Diagc2Out,
		BusinessServicesIn,
		BusinessServicesOut,
		DataModelServerIn,
		DataModelServerOut,
		BonjourServerIn,
		BonjourServerOut,
		UniFlowOutHttp,
		UniFlowOutHttps
	}
}
