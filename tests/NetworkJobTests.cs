/*
 * Exercises the network, port, firewall, web server, namespace reservation, time server, integrity
 * check and file sharing interfaces. Each test builds recording fakes with canned answers and
 * hands them to Host.ForSession so the session's getters serve them. It gets the matching client
 * object through host.Client.RegisterClient and calls every method on it. Assertions check both
 * directions: the answers and out values that come back to the client, and the arguments and call
 * order that the server fakes recorded. Callbacks are tested by firing the server-side observer
 * that a fake received, then reading what the client's own fake recorded.
 */
using System.Collections.Generic;
using Ixvera.IFace.Cosi;
using Xunit;

namespace Ixvera.IFace.Cosi.Tests {
  /// <summary>The network and system configuration jobs, each over a real connection.</summary>
  public class NetworkJobTests {
    /// <summary>
    /// Checks host name, DNS suffix, HTTPS flags and proxy settings read and written through the
    /// client. Checks that a proxy observer registered on the client receives a server push. Checks
    /// that private network settings come from a second server object in the same session.
    /// </summary>
    [Fact]
    public void NetworkSettingsAndProxySettingsAreReadWrittenAndPushed() {
      // suffix is what GetPrimaryDnsSuffixSettings returns. newSuffix leaves
      // DnsSuffixFollowsDomain unset, so the strict comparison at the end also covers an unset
      // member.
      var suffix = new PrimaryDnsSuffixSettings { PrimaryDnsSuffix = "corp.example.org", DnsSuffixFollowsDomain = false };
      var newSuffix = new PrimaryDnsSuffixSettings { PrimaryDnsSuffix = "lab.example.org" };
      // Each method name is followed by the value it returns. The same object answers both the
      // direct getter and the pushed notification, so AssertProxySettings can check both against
      // one set of values.
      IProxySettings proxy = Fake.Returning<IProxySettings>("IsProxyEnabled", true, "GetProxyType", ProxyTypes.Http,
        "GetProxyName", "proxy.example.org", "GetProxyHttpPort", 8080, "IsSecuredProxyEnabled", true,
        "GetSecuredProxyName", "secure.example.org", "GetSecuredProxyPort", 8443, "IsProxyAuthorized", true,
        "GetProxyAuthType", ProxyAuthTypes.Ntlm, "GetProxyAuthUser", "alice", "GetProxyAuthPwd", "s3cret",
        "GetProxyAuthDomain", "CORP");
      // GetHostName answers by its bool argument: true gives the fully qualified name, false the
      // short one. The (object) cast lets the chained conditional mix string, object and bool
      // results. Any other name, setters included, gets null.
      INetworkSettings network = Fake.Of<INetworkSettings>((name, args) =>
        name == "GetHostName" ? ((bool)args[0] ? "ctl.corp.example.org" : "ctl")
        : name == "GetFullyQualifiedDomainName" ? "ctl.corp.example.org"
        : name == "GetPrimaryDnsSuffixSettings" ? suffix
        : name == "DeprecatedUntilCawPhaseOutGetProxySettings" ? proxy
        : name == "IsHttpsForced" || name == "IsHttpsEnabled" ? (object)true : null);
      var controllerProxy = new ControllerProxySettings { Enabled = true, ProxyName = "inner.example.org", ProxyPort = 3128 };
      IPrivateNetworkSettings privateNetwork = Fake.Returning<IPrivateNetworkSettings>("GetControllerProxySettings", controllerProxy);
      // Client-side observer with no answers; it only records the NotifyProxySettingsUpdate it
      // receives.
      var observer = Fake.Of<IProxySettingsNotifications>();
      // ForSession answers each session getter with the first listed object that fits its return
      // type. So GetNetworkSettings yields network and GetPrivateNetworkSettings yields
      // privateNetwork. The session fake itself is discarded.
      using (var host = Host.ForSession(out _, network, privateNetwork)) {
        IServerSession session = host.Client.RegisterClient("panel");
        INetworkSettings client = session.GetNetworkSettings();

        // Both calls reach the same fake method, and the argument decides the answer, so these two
        // lines show the bool argument arrives intact.
        Assert.Equal("ctl.corp.example.org", client.GetHostName(true));
        Assert.Equal("ctl", client.GetHostName(false));
        client.SetHostName("ctl2");
        Assert.Equal("ctl.corp.example.org", client.GetFullyQualifiedDomainName());
        // Strict Equivalent compares member by member, so the check holds whether the returned
        // settings are the same instance or a copy.
        Assert.Equivalent(suffix, client.GetPrimaryDnsSuffixSettings(), strict: true);
        client.SetPrimaryDnsSuffixSettings(newSuffix);
        Assert.True(client.IsHttpsForced());
        Assert.True(client.IsHttpsEnabled());
        AssertProxySettings(client.DeprecatedUntilCawPhaseOutGetProxySettings());
        // The server fake records the observer it received. The next line takes that object from
        // the recording and fires a notification on it, as the server would when pushing an
        // update.
        client.RegisterProxyObserver(observer);
        ((IProxySettingsNotifications)Fake.Args(network, "RegisterProxyObserver")[0]).NotifyProxySettingsUpdate(proxy);
        // The client observer received a proxy settings object. Reading all twelve values through
        // it shows the pushed settings reach the client intact.
        AssertProxySettings((IProxySettings)Fake.Args(observer, "NotifyProxySettingsUpdate")[0]);
        // This value comes from privateNetwork, not network, which is why
        // GetControllerProxySettings is absent from the call list below.
        Assert.Equivalent(controllerProxy, session.GetPrivateNetworkSettings().GetControllerProxySettings(), strict: true);

        // Fake.Args returns the last call of that name; SetHostName was called once, with "ctl2".
        Assert.Equal("ctl2", Fake.Args(network, "SetHostName")[0]);
        Assert.Equivalent(newSuffix, Fake.Args(network, "SetPrimaryDnsSuffixSettings")[0], strict: true);
        // The exact sequence of ten calls that network received, in client order. The proxy
        // getters read by AssertProxySettings go to the proxy fake, and NotifyProxySettingsUpdate
        // goes to the observer, so neither appears here.
        Assert.Equal(new[] { "GetHostName", "GetHostName", "SetHostName", "GetFullyQualifiedDomainName",
          "GetPrimaryDnsSuffixSettings", "SetPrimaryDnsSuffixSettings", "IsHttpsForced", "IsHttpsEnabled",
          "DeprecatedUntilCawPhaseOutGetProxySettings", "RegisterProxyObserver" }, Fake.Names(network));
      }
    }

    /// <summary>
    /// Reads every proxy value through the given object and compares it with the proxy fake's
    /// answers. It is used for both the getter result and the notified settings.
    /// </summary>
    private static void AssertProxySettings(IProxySettings read) {
      Assert.True(read.IsProxyEnabled());
      Assert.Equal(ProxyTypes.Http, read.GetProxyType());
      Assert.Equal("proxy.example.org", read.GetProxyName());
      Assert.Equal(8080, read.GetProxyHttpPort());
      Assert.True(read.IsSecuredProxyEnabled());
      Assert.Equal("secure.example.org", read.GetSecuredProxyName());
      Assert.Equal(8443, read.GetSecuredProxyPort());
      Assert.True(read.IsProxyAuthorized());
      Assert.Equal(ProxyAuthTypes.Ntlm, read.GetProxyAuthType());
      Assert.Equal("alice", read.GetProxyAuthUser());
      Assert.Equal("s3cret", read.GetProxyAuthPwd());
      Assert.Equal("CORP", read.GetProxyAuthDomain());
    }

    /// <summary>
    /// Covers adapter identity, link, IPv4 and IPv6 settings, and status subscription. Also covers
    /// the three test calls whose results come back through an ITestReplies object.
    /// </summary>
    [Fact]
    public void NetworkAdapterIsConfiguredObservedAndTested() {
      var link = new LinkInfo { Speed = LinkSpeed.Ls1000Mbps, Duplex = LinkDuplex.Full };
      // Two DNS and two WINS entries mean list order and length are checked, not only single
      // values.
      var ip = new IpSettings { DhcpEnabled = true, Address = "192.0.2.10", SubnetMask = "255.255.255.0", Gateway = "192.0.2.1",
        DnsServers = new List<string> { "192.0.2.2", "192.0.2.3" }, WinsServers = new List<string> { "192.0.2.4", "192.0.2.5" } };
      var ipV6 = new IpV6Settings { DhcpEnabled = false, DhcpServerAddress = "2001:db8::1", Address = "2001:db8::10",
        SubnetPrefixLength = "64", LinkLocalAddress = "fe80::10", AddressByRouterAdvertisment = "2001:db8::20",
        DnsServers = new List<string> { "2001:db8::2", "2001:db8::3" }, WinsServers = new List<string> { "2001:db8::4", "2001:db8::5" },
        Gateway = "2001:db8::fffe" };
      // When a method takes arguments, the reply object is the last one. For the three test
      // methods the fake calls that reply before returning. For parameterless methods args is
      // empty and replies stays null; the name checks keep it from being used.
      INetworkAdapter adapter = Fake.Of<INetworkAdapter>((name, args) => {
        var replies = args.Length > 0 ? args[args.Length - 1] as ITestReplies : null;
        if (name == "TestNetworkConnection") replies.TestNetworkConnectionReply(NetworkTestStatus.Timeout);
        if (name == "ValidateDotOneX") replies.ValidateDotOneXReply(DotOneXValidateResult.OkAsUser, "alice@corp");
        if (name == "TestLprSubmission") replies.TestLprSubmissionReply(true);
        return name == "GetName" ? "Ethernet 2" : name == "GetMacAddress" ? "00-11-22-33-44-55" : name == "GetLinkInfo" ? link
          : name == "GetIpSettings" ? ip : name == "GetIpV6Enabled" ? (object)true : name == "GetIpV6Settings" ? ipV6 : null;
      });
      INetworkSettings network = Fake.Returning<INetworkSettings>("GetNetworkAdapter", adapter);
      var observer = Fake.Of<INetworkStatusNotifications>();
      var replies = Fake.Of<ITestReplies>();
      using (var host = Host.ForSession(out _, network)) {
        // Chains three calls: register the client, get its network settings, then the adapter that
        // the server's network fake returns through Returning.
        INetworkAdapter client = host.Client.RegisterClient("panel").GetNetworkSettings().GetNetworkAdapter();

        Assert.Equal("Ethernet 2", client.GetName());
        Assert.Equal("00-11-22-33-44-55", client.GetMacAddress());
        Assert.Equivalent(link, client.GetLinkInfo(), strict: true);
        // Sets a link value that differs from what GetLinkInfo returns, so the recorded argument
        // checked at the end can only come from this call.
        client.SetLinkInfo(new LinkInfo { Speed = LinkSpeed.Ls100Mbps, Duplex = LinkDuplex.Half });
        Assert.Equivalent(ip, client.GetIpSettings(), strict: true);
        client.SetIpSettings(ip);
        Assert.True(client.GetIpV6Enabled());
        client.SetIpV6Enabled(true);
        Assert.Equivalent(ipV6, client.GetIpV6Settings(), strict: true);
        client.SetIpV6Settings(ipV6);
        // Subscribe takes a name and the observer. The server fake keeps the observer it received
        // at index 1, and the next line uses it to fire StateChanged.
        client.Subscribe("panel", observer);
        ((INetworkStatusNotifications)Fake.Args(adapter, "Subscribe")[1]).StateChanged(NetworkState.CableUnplugged);
        client.Unsubscribe(observer);
        // All three test calls pass the same replies fake. The adapter answers through it, so
        // three different reply methods are recorded on one object.
        client.TestNetworkConnection("192.0.2.1", replies);
        client.ValidateDotOneX(replies);
        client.TestLprSubmission("bob", replies);

        Assert.Equivalent(new LinkInfo { Speed = LinkSpeed.Ls100Mbps, Duplex = LinkDuplex.Half }, Fake.Args(adapter, "SetLinkInfo")[0], strict: true);
        Assert.Equivalent(ip, Fake.Args(adapter, "SetIpSettings")[0], strict: true);
        Assert.Equal(true, Fake.Args(adapter, "SetIpV6Enabled")[0]);
        Assert.Equivalent(ipV6, Fake.Args(adapter, "SetIpV6Settings")[0], strict: true);
        Assert.Equal("panel", Fake.Args(adapter, "Subscribe")[0]);
        // Same, not Equivalent: the object the server gets on Unsubscribe is the very one it got
        // on Subscribe. So the server can match both calls to one subscription.
        Assert.Same(Fake.Args(adapter, "Subscribe")[1], Fake.Args(adapter, "Unsubscribe")[0]);
        Assert.Equal(NetworkState.CableUnplugged, Fake.Args(observer, "StateChanged")[0]);
        Assert.Equal("192.0.2.1", Fake.Args(adapter, "TestNetworkConnection")[0]);
        Assert.Equal("bob", Fake.Args(adapter, "TestLprSubmission")[0]);
        Assert.Equal(NetworkTestStatus.Timeout, Fake.Args(replies, "TestNetworkConnectionReply")[0]);
        // Equal on object arrays compares element by element, so the result and the user name must
        // both arrive, in order.
        Assert.Equal(new object[] { DotOneXValidateResult.OkAsUser, "alice@corp" }, Fake.Args(replies, "ValidateDotOneXReply"));
        Assert.Equal(true, Fake.Args(replies, "TestLprSubmissionReply")[0]);
      }
    }

    /// <summary>
    /// Checks that port settings reach EnablePort and DisablePort and that the list from GetPorts
    /// comes back.
    /// </summary>
    [Fact]
    public void PortsAreEnabledDisabledAndListed() {
      // The two entries differ in number and protocol, so a swapped or merged pair fails the
      // strict comparisons below.
      var ports = new List<PortSettings> {
        new PortSettings { Number = 515, Protocol = ProtocolType.Tcp },
        new PortSettings { Number = 161, Protocol = ProtocolType.Udp },
      };
      IPortControl control = Fake.Returning<IPortControl>("GetPorts", ports);
      using (var host = Host.ForSession(out _, control)) {
        IPortControl client = host.Client.RegisterClient("panel").GetPortControl();
        client.EnablePort(ports[0]);
        client.DisablePort(ports[1]);

        Assert.Equivalent(ports, client.GetPorts(), strict: true);
        Assert.Equivalent(ports[0], Fake.Args(control, "EnablePort")[0], strict: true);
        Assert.Equivalent(ports[1], Fake.Args(control, "DisablePort")[0], strict: true);
      }
    }

    /// <summary>
    /// Runs every firewall method once and checks the call order, the arguments and the two bool
    /// answers.
    /// </summary>
    [Fact]
    public void FirewallRulesAreSwitchedAndModified() {
      // Only the two queries have answers; the void calls fall through to null.
      IFirewall firewall = Fake.Returning<IFirewall>("IsRuleEnabled", true, "IsPortInUse", true);
      using (var host = Host.ForSession(out _, firewall)) {
        IFirewall client = host.Client.RegisterClient("panel").GetFirewallControl();
        client.EnableRule(FirewallRule.IppIn);
        client.DisableRule(FirewallRule.SnmpOut);
        Assert.True(client.IsRuleEnabled(FirewallRule.LpdIn));
        client.ModifyRemoteAddress(FirewallRule.RdpOut, "192.0.2.0/24");
        client.ModifyRemotePort(FirewallRule.JmfOut, 8010);
        client.ModifyLocalPort(FirewallRule.JmfIn, 8011);
        // Both 631 and PortDirection.Remote travel to the server; the true answer comes from the
        // fake, not from any port check.
        Assert.True(client.IsPortInUse(631, PortDirection.Remote));

        // Seven calls in the client's order; a call that was dropped or reordered on the way would
        // change this list.
        Assert.Equal(new[] { "EnableRule", "DisableRule", "IsRuleEnabled", "ModifyRemoteAddress", "ModifyRemotePort",
          "ModifyLocalPort", "IsPortInUse" }, Fake.Names(firewall));
        Assert.Equal(FirewallRule.IppIn, Fake.Args(firewall, "EnableRule")[0]);
        Assert.Equal(FirewallRule.SnmpOut, Fake.Args(firewall, "DisableRule")[0]);
        Assert.Equal(FirewallRule.LpdIn, Fake.Args(firewall, "IsRuleEnabled")[0]);
        // Whole argument arrays are compared. Boxed ints such as 8010 compare equal by value, so
        // each rule and its address or port must match position by position.
        Assert.Equal(new object[] { FirewallRule.RdpOut, "192.0.2.0/24" }, Fake.Args(firewall, "ModifyRemoteAddress"));
        Assert.Equal(new object[] { FirewallRule.JmfOut, 8010 }, Fake.Args(firewall, "ModifyRemotePort"));
        Assert.Equal(new object[] { FirewallRule.JmfIn, 8011 }, Fake.Args(firewall, "ModifyLocalPort"));
        Assert.Equal(new object[] { 631, PortDirection.Remote }, Fake.Args(firewall, "IsPortInUse"));
      }
    }

    /// <summary>
    /// Covers web application switching and the secure channel's ports, session timeout and web
    /// server flag.
    /// </summary>
    [Fact]
    public void WebServerAndSecureChannelAreConfigured() {
      IWebServer webServer = Fake.Of<IWebServer>();
      // SetWebServerEnabled answers true although the test passes false. This shows the client's
      // return value comes from the server, not from the argument.
      ISecureChannelConfigurator channel = Fake.Returning<ISecureChannelConfigurator>("GetHttpsPort", 8443,
        "GetHttpAlternatePort", 8080, "GetWebUserSessionTimeout", 900, "SetWebServerEnabled", true, "GetWebServerEnabled", true);
      using (var host = Host.ForSession(out _, webServer, channel)) {
        IServerSession session = host.Client.RegisterClient("panel");
        IWebServer webClient = session.GetWebServerControl();
        webClient.EnableApplication(WebApplication.Omapp);
        webClient.DisableApplication(WebApplication.Omapp);
        ISecureChannelConfigurator client = session.GetSecureChannelConfigurator();
        client.SetHttpsPort(443);
        Assert.Equal(8443, client.GetHttpsPort());
        client.SetHttpAlternatePort(81);
        Assert.Equal(8080, client.GetHttpAlternatePort());
        client.SetWebUserSessionTimeout(600);
        Assert.Equal(900, client.GetWebUserSessionTimeout());
        Assert.True(client.SetWebServerEnabled(false));
        Assert.True(client.GetWebServerEnabled());

        // webServer has no answers, so only its recording matters: exactly the two application
        // calls, in order.
        Assert.Equal(new[] { "EnableApplication", "DisableApplication" }, Fake.Names(webServer));
        Assert.Equal(WebApplication.Omapp, Fake.Args(webServer, "DisableApplication")[0]);
        Assert.Equal(443, Fake.Args(channel, "SetHttpsPort")[0]);
        Assert.Equal(81, Fake.Args(channel, "SetHttpAlternatePort")[0]);
        Assert.Equal(600, Fake.Args(channel, "SetWebUserSessionTimeout")[0]);
        Assert.Equal(false, Fake.Args(channel, "SetWebServerEnabled")[0]);
      }
    }

    /// <summary>
    /// Checks that both reservation values reach AddReservation and RemoveReservation unchanged.
    /// </summary>
    [Fact]
    public void NamespaceReservationsAreAddedAndRemoved() {
      INamespaceReservationConfigurator configurator = Fake.Of<INamespaceReservationConfigurator>();
      // The two values use different URLs, so an add and a remove cannot be confused in the checks
      // below.
      var added = new NamespaceReservation { Url = "http://+:8080/jobs/", Account = AccountName.NETWORKUSER };
      var removed = new NamespaceReservation { Url = "http://+:8081/scan/", Account = AccountName.NETWORKUSER };
      using (var host = Host.ForSession(out _, configurator)) {
        INamespaceReservationConfigurator client = host.Client.RegisterClient("panel").GetNamespaceReservationConfigurator();
        client.AddReservation(added);
        client.RemoveReservation(removed);

        Assert.Equivalent(added, Fake.Args(configurator, "AddReservation")[0], strict: true);
        Assert.Equivalent(removed, Fake.Args(configurator, "RemoveReservation")[0], strict: true);
      }
    }

    /// <summary>
    /// Covers the NTP server name and enabled flag, and ValidateServer, whose message comes back
    /// through an out parameter.
    /// </summary>
    [Fact]
    public void TimeServerIsSetAndValidated() {
      // For ValidateServer the fake writes the message into args[1], the out slot, and returns
      // null, which Fake turns into default(bool), false. Traced: "bad.example.org" gives result
      // false and resultMsg "no answer from bad.example.org".
      INtp ntp = Fake.Of<INtp>((name, args) => {
        if (name == "ValidateServer")
          args[1] = "no answer from " + args[0];
        return name == "GetServerName" ? "ntp.example.org" : name == "GetEnabled" ? (object)true : null;
      });
      using (var host = Host.ForSession(out _, ntp)) {
        INtp client = host.Client.RegisterClient("panel").GetNtpControl();
        client.SetServerName("time.example.org");
        Assert.Equal("ntp.example.org", client.GetServerName());
        client.SetEnabled(true);
        Assert.True(client.GetEnabled());
        Assert.False(client.ValidateServer("bad.example.org", out string resultMsg));

        // Shows the out value set on the server reaches the client's variable.
        Assert.Equal("no answer from bad.example.org", resultMsg);
        Assert.Equal("time.example.org", Fake.Args(ntp, "SetServerName")[0]);
        Assert.Equal(true, Fake.Args(ntp, "SetEnabled")[0]);
      }
    }

    /// <summary>
    /// Checks the integrity check switch, the licence and status reads, and DisableOnNextReboot.
    /// </summary>
    [Fact]
    public void IntegrityCheckIsSwitchedAndRead() {
      IIntegrityCheck check = Fake.Returning<IIntegrityCheck>("GetEnabled", true, "IsLicensed", true,
        "GetIntegrityCheckStatus", IntegrityCheckStatus.Protecting);
      using (var host = Host.ForSession(out _, check)) {
        IIntegrityCheck client = host.Client.RegisterClient("panel").GetIntegrityCheckControl();
        client.SetEnabled(true);
        Assert.True(client.GetEnabled());
        Assert.True(client.IsLicensed());
        Assert.Equal(IntegrityCheckStatus.Protecting, client.GetIntegrityCheckStatus());
        client.DisableOnNextReboot();

        Assert.Equal(new[] { "SetEnabled", "GetEnabled", "IsLicensed", "GetIntegrityCheckStatus", "DisableOnNextReboot" },
          Fake.Names(check));
        Assert.Equal(true, Fake.Args(check, "SetEnabled")[0]);
      }
    }

    /// <summary>
    /// Covers file sharing switches, share editing with out results, account handling and execution
    /// denial. Each method returns a different result, so a mix-up would show.
    /// </summary>
    [Fact]
    public void FileSharingManagesSharesAndAccounts() {
      // One access list is shared by both shares and is also what GetFilesharingUserAccounts
      // returns.
      var access = new List<string> { "alice", "bob" };
      var share = new ShareAttributes { Name = "scans", Path = @"D:\scans", Access = access };
      var renamed = new ShareAttributes { Name = "archive", Path = @"D:\archive", Access = access };
      var shares = new List<ShareAttributes> { share, renamed };
      // Out values are written into their args slots before the result returns: index 2 for
      // AddShare, 3 for RenameShare, 0 for GetShareList. Each method gets a distinct enum value,
      // so each return check proves the answer came from the right call. The setters and
      // SetExecutionDenial fall to default and get null.
      IFilesharingManagement management = Fake.Of<IFilesharingManagement>((name, args) => {
        switch (name) {
          case "AddShare": args[2] = share; return FilesharingOperationResult.Exists;
          case "RenameShare": args[3] = renamed; return FilesharingOperationResult.InvalidName;
          case "SetShareAccess": return FilesharingOperationResult.AccessDenied;
          case "RemoveShare": return FilesharingOperationResult.NotEnabled;
          case "GetShareList": args[0] = shares; return FilesharingOperationResult.InvalidUser;
          case "CreateFilesharingAccount": return FilesharingAccountResult.FailedReservedAccount;
          case "DeleteFilesharingAccount": return FilesharingAccountResult.NotEnabled;
          case "GetFilesharingUserAccounts": return access;
          case "GetReservedAccountNames": return new List<string> { "admin", "guest" };
          default: return null;
        }
      });
      using (var host = Host.ForSession(out _, management)) {
        IFilesharingManagement client = host.Client.RegisterClient("panel").GetFilesharingManagement();
        client.SetSmbFilesharingEnabled(true);
        client.SetWebdavFilesharingEnabled(false);
        // The out value lands in added and is checked after all the calls.
        Assert.Equal(FilesharingOperationResult.Exists, client.AddShare("scans", access, out ShareAttributes added));
        Assert.Equal(FilesharingOperationResult.InvalidName, client.RenameShare("scans", "archive", access, out ShareAttributes afterRename));
        Assert.Equal(FilesharingOperationResult.AccessDenied, client.SetShareAccess("archive", access));
        Assert.Equal(FilesharingOperationResult.NotEnabled, client.RemoveShare("archive"));
        Assert.Equal(FilesharingOperationResult.InvalidUser, client.GetShareList(out List<ShareAttributes> list));
        Assert.Equal(FilesharingAccountResult.FailedReservedAccount, client.CreateFilesharingAccount("carol", "pa55"));
        Assert.Equal(FilesharingAccountResult.NotEnabled, client.DeleteFilesharingAccount("dave"));
        Assert.Equal(access, client.GetFilesharingUserAccounts());
        Assert.Equal(new List<string> { "admin", "guest" }, client.GetReservedAccountNames());
        client.SetExecutionDenial(@"D:\scans");

        Assert.Equivalent(share, added, strict: true);
        Assert.Equivalent(renamed, afterRename, strict: true);
        Assert.Equivalent(shares, list, strict: true);
        Assert.Equal(true, Fake.Args(management, "SetSmbFilesharingEnabled")[0]);
        Assert.Equal(false, Fake.Args(management, "SetWebdavFilesharingEnabled")[0]);
        // Fake stores the args array before its answer runs, and the answer writes the out value
        // into that array. So the recorded arguments end with share.
        Assert.Equivalent(new object[] { "scans", access, share }, Fake.Args(management, "AddShare"), strict: true);
        Assert.Equivalent(new object[] { "scans", "archive", access, renamed }, Fake.Args(management, "RenameShare"), strict: true);
        Assert.Equivalent(new object[] { "archive", access }, Fake.Args(management, "SetShareAccess"), strict: true);
        Assert.Equal("archive", Fake.Args(management, "RemoveShare")[0]);
        // "carol" and "pa55" arrive in order.
        Assert.Equal(new object[] { "carol", "pa55" }, Fake.Args(management, "CreateFilesharingAccount"));
        Assert.Equal("dave", Fake.Args(management, "DeleteFilesharingAccount")[0]);
        Assert.Equal(@"D:\scans", Fake.Args(management, "SetExecutionDenial")[0]);
      }
    }
  }
}
