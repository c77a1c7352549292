/*
 * Declares the enumerations shared by the interfaces in this namespace: network protocol and link
 * settings, disk and memory resources, mounts, proxies, network authentication state, signing and
 * UID formats, integrity checks, IPsec validation outcomes, SSL protocol choices and certificate
 * name types.
 */
using System;

namespace Ixvera.IFace.Cosi {
    public enum ProtocolType {
        Udp,
        Tcp,
    }

    public enum PortDirection {
        Local,
        Remote,
    }

    /// <summary>
    /// No member has an explicit value, so each takes its position from 0: Ls10Mbps is 0 and LsAuto
    /// is 5, and inserting a member here would shift every later value.
    /// </summary>
    public enum LinkSpeed {
        Ls10Mbps,
        Ls54Mbps,
        Ls100Mbps,
        Ls1000Mbps,
        Ls10000Mbps,
        LsAuto,
    }

    public enum LinkDuplex {
        Auto,
        Half,
        Full,
    }

    public enum Resource {
        PhysicalMemory,
        BitmapDisk,
        TpDisk,
        SystemDisk,
        DocumentDataDisk,
        Global,
        LogDisk,
        HansiDisk,
        HansidataDisk,
    }

    public enum MountType {
        Localdrive,
        Smb,
        Onedrive,
        Webdav,
    }

    public enum ProxyTypes {
        Http,
    }

    public enum ProxyAuthTypes {
        Anysave,
        Basic,
        Digest,
        Gssnegotiate,
        Ntlm,
        DigestIe,
    }

    /// <summary>
    /// Unknown sits last, at 7, so it is not the default 0 that an unset field of this type holds;
    /// that default is ConnectedAndAuthenticated.
    /// </summary>
    public enum NetworkState {
        ConnectedAndAuthenticated,
        ConnectedAuthenticationDisabled,
        ConnectedAuthenticationNotSupportedByNetwork,
        ConnectedAuthenticationFailed,
        CableUnplugged,
        BlockedAuthenticationFailed,
        AttemptingToAuthenticate,
        Unknown,
    }

    public enum WebApplication {
        Omapp,
    }

    public enum SigningAlgorithm {
        Rsa,
        EcdsaP256,
        EcdsaP384,
    }

    public enum UidFormat {
        Raw,
        HexStandard,
        HexReversed,
        DecimalStandard,
        DecimalReversed,
    }

    public enum IntegrityCheckStatus{
	Notinitialized,
	Solidifying,
	Disabled,
	Protecting,
}

public enum ValidateIPsecResult{
	Success,
	FailedInvalidRuleParameters,
	FailedNoIdentityCertificate,
	FailedIdentityCertificateInvalidKeyUsage,
	FailedIdentityCertificateNotTimeValid,
	FailedValidationChainIncomplete,
	FailedValidationChainNotTimeValid,
}

public enum SslProtocol {
	Ssl,
	SslV2,
	SslV3,
	Tls,
	TlsV1,
	TlsV11,
	TlsV12,
}

public enum SubjectAlternativeNameType {
	SimpleName,
	EmailAddress,
	DnsName,
	Url,
	Upn,
}
}
