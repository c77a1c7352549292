/*
 * Drives the smart card, Windows activation, IPsec and certificate interfaces through client
 * objects from Host.ForSession, with recording fakes on the server side. Two helpers build
 * well-filled certificate and rule values, so nested lists, enums and null members are compared
 * strictly after crossing. Asynchronous replies are shown by server fakes that call the passed-in
 * handler before returning. Observers are shown by taking the object the server fake got at
 * Subscribe, firing notifications on it, and checking what the client observer recorded. Slices
 * such as [..2] drop trailing handler arguments so only plain values are compared.
 */
using System.Collections.Generic;
using Ixvera.IFace.Cosi;
using Xunit;

namespace Ixvera.IFace.Cosi.Tests {
  /// <summary>Smart cards, Windows activation, IPsec and certificates, each over a real connection.</summary>
  public class SecurityJobTests {
    /// <summary>
    /// Every field derives from id and subject. MakeCertificate(1, "alice") has Hash "hash-1", UPN
    /// "alice@corp", DNS name "alice.corp" and two purposes. "hash-1" is the value CheckPinCode
    /// passes later.
    /// </summary>
    private static Certificate MakeCertificate(int id, string subject) {
      return new Certificate {
        Id = id, Hash = "hash-" + id, Subject = subject, Type = CertificateType.Identity, SigningAlgorithm = SigningAlgorithm.EcdsaP384,
        Purposes = new List<CertificatePurpose> { CertificatePurpose.ClientAuthentication, CertificatePurpose.SmartCardLogon },
        SubjectAlternativeNames = new List<SubjectAlternativeName> {
          new SubjectAlternativeName { Type = SubjectAlternativeNameType.Upn, Value = subject + "@corp" },
          new SubjectAlternativeName { Type = SubjectAlternativeNameType.DnsName, Value = subject + ".corp" },
        },
      };
    }

    private static IPsecRule MakeRule(int id, string preSharedKey) {
      return new IPsecRule {
        Id = id, Name = "rule-" + id, RemoteAddress = "192.0.2." + id, Mode = IPsecMode.RequireInboundAndOutbound,
        Authentication = IPsecAuthentication.SharedKey, KeyExchange = IPsecKeyExchange.IKEv2, PreSharedKey = preSharedKey,
      };
    }

    /// <summary>
    /// Checks smart card subscription and seven notifications, the PIN check, and the revocation
    /// and UID settings. Also checks the smart card and NFC tests whose results come back through
    /// handlers.
    /// </summary>
    [Fact]
    public void SmartCardsAreObservedCheckedAndTested() {
      var certificates = new List<Certificate> { MakeCertificate(1, "alice"), MakeCertificate(2, "bob") };
      // The first reader holds one certificate with two login problems and a two-level chain, and
      // one with empty lists. The second reader leaves its status and card fields unset. Both
      // shapes must survive the strict comparison at the end.
      var smartCardResults = new List<SmartCardTestResult> {
        new SmartCardTestResult { ReaderId = "r1", ReaderName = "Reader 1", CardStatus = ProcessCardResult.Unreadable,
          CardName = "PIV", CardAtr = "3B:8F", Certificates = new List<ExtendedCertificate> {
            new ExtendedCertificate { Certificate = certificates[0],
              LoginProblems = new List<SmartCardLoginProblem> { SmartCardLoginProblem.NoUpn, SmartCardLoginProblem.ChainInvalid },
              ChainDetails = new List<CertificateChainDetail> {
                new CertificateChainDetail { Subject = "alice", Status = CertificateChainStatus.Revoked },
                new CertificateChainDetail { Subject = "Corp CA", Status = CertificateChainStatus.UntrustedRoot },
              } },
            new ExtendedCertificate { Certificate = certificates[1], LoginProblems = new List<SmartCardLoginProblem>(),
              ChainDetails = new List<CertificateChainDetail>() },
          } },
        new SmartCardTestResult { ReaderId = "r2", ReaderName = "Reader 2", Certificates = new List<ExtendedCertificate>() },
      };
      // The second NFC entry sets only its reader fields, so unset members are compared too.
      var nfcResults = new List<NfcCardTestResult> {
        new NfcCardTestResult { ReaderId = "n1", ReaderName = "NFC 1", CardStatus = ProcessCardResult.Ok, CardName = "Mifare",
          CardAtr = "3B:80", RawUid = "04A1B2", FormattedUid = "B2A104" },
        new NfcCardTestResult { ReaderId = "n2", ReaderName = "NFC 2" },
      };
      // Handler positions differ by method: args[2] for CheckPinCode and TestSmartCards, args[1]
      // for TestNfcCards. Each fake calls Done on the handler it received during the call.
      ISmartCardsServer cards = Fake.Of<ISmartCardsServer>((name, args) => {
        if (name == "CheckPinCode") ((ICheckPinCodeReplyHandler)args[2]).Done(CheckPinCodeResult.CardBlocked);
        if (name == "TestSmartCards") ((ITestSmartCardReplyHandler)args[2]).Done(smartCardResults);
        if (name == "TestNfcCards") ((ITestNfcCardReplyHandler)args[1]).Done(nfcResults);
        return name == "GetCardReaderNames" ? new List<string> { "Reader 1", "Reader 2" } : null;
      });
      var observer = Fake.Of<ISmartCardsClient>();
      var pinHandler = Fake.Of<ICheckPinCodeReplyHandler>();
      var smartCardHandler = Fake.Of<ITestSmartCardReplyHandler>();
      var nfcHandler = Fake.Of<ITestNfcCardReplyHandler>();
      using (var host = Host.ForSession(out _, cards)) {
        ISmartCardsServer client = host.Client.RegisterClient("panel").GetSmartCardsServer();
        client.Subscribe("panel", observer);
        // This is the observer object the server fake got at Subscribe; calling it here plays the
        // server pushing events to the client.
        var serverObserver = (ISmartCardsClient)Fake.Args(cards, "Subscribe")[1];
        // Seven events in a fixed order; the name list checked below must match them exactly.
        serverObserver.CardInserted("r1");
        serverObserver.SmartCardProcessed("r1", ProcessCardResult.Unreadable, certificates);
        serverObserver.NfcCardProcessed("n1", ProcessCardResult.Unreadable, "B2A104");
        serverObserver.CardRemoved("r1");
        serverObserver.CertificateRevocationCheckEnabledChanged(true);
        serverObserver.CertificateRevocationCheckTimeoutChanged(30);
        serverObserver.NfcUidFormatChanged(UidFormat.DecimalReversed);
        client.Unsubscribe(observer);
        // "hash-1" matches the hash of certificates[0].
        client.CheckPinCode("hash-1", "1234", pinHandler);
        client.SetCertificateRevocationCheckEnabled(true);
        client.SetCertificateRevocationCheckTimeout(45);
        client.SetNfcUidFormat(UidFormat.HexReversed);
        // true and 20 are the first two arguments; the handler is third.
        client.TestSmartCards(true, 20, smartCardHandler);
        client.TestNfcCards(UidFormat.DecimalStandard, nfcHandler);

        Assert.Equal(new List<string> { "Reader 1", "Reader 2" }, client.GetCardReaderNames());
        Assert.Equal("panel", Fake.Args(cards, "Subscribe")[0]);
        // The same object arrives on Unsubscribe as on Subscribe, so the client observer maps to
        // one server-side object across both calls.
        Assert.Same(serverObserver, Fake.Args(cards, "Unsubscribe")[0]);
        Assert.Equal(new[] { "CardInserted", "SmartCardProcessed", "NfcCardProcessed", "CardRemoved",
          "CertificateRevocationCheckEnabledChanged", "CertificateRevocationCheckTimeoutChanged", "NfcUidFormatChanged" }, Fake.Names(observer));
        Assert.Equal("r1", Fake.Args(observer, "CardInserted")[0]);
        // Strict Equivalent compares the nested certificate lists member by member.
        Assert.Equivalent(new object[] { "r1", ProcessCardResult.Unreadable, certificates }, Fake.Args(observer, "SmartCardProcessed"), strict: true);
        Assert.Equal(new object[] { "n1", ProcessCardResult.Unreadable, "B2A104" }, Fake.Args(observer, "NfcCardProcessed"));
        Assert.Equal("r1", Fake.Args(observer, "CardRemoved")[0]);
        Assert.Equal(true, Fake.Args(observer, "CertificateRevocationCheckEnabledChanged")[0]);
        Assert.Equal(30, Fake.Args(observer, "CertificateRevocationCheckTimeoutChanged")[0]);
        Assert.Equal(UidFormat.DecimalReversed, Fake.Args(observer, "NfcUidFormatChanged")[0]);
        // [..2] keeps the hash and PIN and drops the handler argument.
        Assert.Equal(new object[] { "hash-1", "1234" }, Fake.Args(cards, "CheckPinCode")[..2]);
        Assert.Equal(CheckPinCodeResult.CardBlocked, Fake.Args(pinHandler, "Done")[0]);
        Assert.Equal(true, Fake.Args(cards, "SetCertificateRevocationCheckEnabled")[0]);
        Assert.Equal(45, Fake.Args(cards, "SetCertificateRevocationCheckTimeout")[0]);
        Assert.Equal(UidFormat.HexReversed, Fake.Args(cards, "SetNfcUidFormat")[0]);
        Assert.Equal(new object[] { true, 20 }, Fake.Args(cards, "TestSmartCards")[..2]);
        // The full nested result list, including empty lists and unset members, must reach the
        // handler.
        Assert.Equivalent(smartCardResults, Fake.Args(smartCardHandler, "Done")[0], strict: true);
        Assert.Equal(UidFormat.DecimalStandard, Fake.Args(cards, "TestNfcCards")[0]);
        Assert.Equivalent(nfcResults, Fake.Args(nfcHandler, "Done")[0], strict: true);
      }
    }

    /// <summary>
    /// Checks activation state, online and offline requests with their handlers, the installation
    /// id and the per-country phone numbers.
    /// </summary>
    [Fact]
    public void WindowsIsActivatedOnlineAndOffline() {
      // Two countries with two numbers each; the second number in each leaves Remark unset.
      var phoneNumbers = new List<WindowsActivationCountryPhoneNumbers> {
        new WindowsActivationCountryPhoneNumbers { Country = Country.Ru, PhoneNumbers = new List<WindowsActivationPhoneNumber> {
          new WindowsActivationPhoneNumber { PhoneNumber = "+7 495 000", Remark = WindowsActivationPhoneNumberRemark.MoscowRussia },
          new WindowsActivationPhoneNumber { PhoneNumber = "+7 800 000" },
        } },
        new WindowsActivationCountryPhoneNumbers { Country = Country.Jp, PhoneNumbers = new List<WindowsActivationPhoneNumber> {
          new WindowsActivationPhoneNumber { PhoneNumber = "+81 3 000", Remark = WindowsActivationPhoneNumberRemark.Tokio },
          new WindowsActivationPhoneNumber { PhoneNumber = "+81 120 000" },
        } },
      };
      // The online request's handler is args[0] and gets success. The offline request's handler is
      // args[2], after the two ids, and gets failure. Any other name returns null.
      IWindowsActivationControl activation = Fake.Of<IWindowsActivationControl>((name, args) => {
        if (name == "NetworkActivationRequest") ((IWindowsActivationReplyHandler)args[0]).ActivationSucceeded();
        if (name == "OfflineActivationRequest") ((IWindowsActivationReplyHandler)args[2]).ActivationFailed();
        return name == "GetIsWindowsActivated" ? true : name == "GetWindowsInstallationId" ? "123-456"
          : name == "GetWindowsActivationCountryPhoneNumbersList" ? phoneNumbers : null;
      });
      var online = Fake.Of<IWindowsActivationReplyHandler>();
      var offline = Fake.Of<IWindowsActivationReplyHandler>();
      using (var host = Host.ForSession(out _, activation)) {
        IWindowsActivationControl client = host.Client.RegisterClient("panel").GetWindowsActivationControl();

        Assert.True(client.GetIsWindowsActivated());
        client.NetworkActivationRequest(online);
        client.OfflineActivationRequest("123-456", "789-012", offline);
        Assert.Equal("123-456", client.GetWindowsInstallationId());
        Assert.Equivalent(phoneNumbers, client.GetWindowsActivationCountryPhoneNumbersList(), strict: true);

        // Each handler got exactly one call, and the right one; swapped handlers would show here.
        Assert.Equal(new[] { "ActivationSucceeded" }, Fake.Names(online));
        Assert.Equal(new object[] { "123-456", "789-012" }, Fake.Args(activation, "OfflineActivationRequest")[..2]);
        Assert.Equal(new[] { "ActivationFailed" }, Fake.Names(offline));
      }
    }

    /// <summary>
    /// Covers IPsec rule editing, notifications, validation, exemption flags, cipher category and
    /// NAT traversal.
    /// </summary>
    [Fact]
    public void IPsecRulesAreEditedObservedAndValidated() {
      var rules = new List<IPsecRule> { MakeRule(1, "psk"), MakeRule(2, null) };
      // Edit, delete and validate answer through the handler at args[1], then break to the last
      // return, which gives them null. The two enum getters return their own values. Any other
      // name starting with Get, such as GetIcmpExemptionEnabled, returns true. Setters also return
      // null.
      IIPsecConfigurator configurator = Fake.Of<IIPsecConfigurator>((name, args) => {
        switch (name) {
          case "AddRule": ((IEditIPsecReplyHandler)args[1]).Done(EditIPsecResult.FailedInvalidEndPointFormat); break;
          case "UpdateRule": ((IEditIPsecReplyHandler)args[1]).Done(EditIPsecResult.FailedRuleNotFound); break;
          case "DeleteRules": ((IReplyHandler)args[1]).Done(); break;
          case "Validate": ((IValidateIPsecReplyHandler)args[1]).Done(ValidateIPsecResult.FailedNoIdentityCertificate); break;
          case "GetCipherCategory": return IPsecCipherCategory.Strong;
          case "GetNatTraversal": return IPsecNatTraversal.ClientAndServerBehindNat;
        }
        return name.StartsWith("Get") ? (object)true : null;
      });
      var observer = Fake.Of<IIPsecNotifications>();
      var addHandler = Fake.Of<IEditIPsecReplyHandler>();
      var updateHandler = Fake.Of<IEditIPsecReplyHandler>();
      var deleteHandler = Fake.Of<IReplyHandler>();
      var validateHandler = Fake.Of<IValidateIPsecReplyHandler>();
      using (var host = Host.ForSession(out _, configurator)) {
        IIPsecConfigurator client = host.Client.RegisterClient("panel").GetIPsecConfigurator();
        client.Subscribe("panel", observer);
        var serverObserver = (IIPsecNotifications)Fake.Args(configurator, "Subscribe")[1];
        // Four notifications fired on the server-side observer; each is checked on the client
        // observer below.
        serverObserver.RulesAdded(rules);
        serverObserver.RuleChanged(rules[0]);
        serverObserver.RulesRemoved(new List<int> { 1, 2 });
        serverObserver.StateChanged(true);
        client.Unsubscribe(observer);
        client.AddRule(rules[0], addHandler);
        client.UpdateRule(rules[1], updateHandler);
        // Ids 3 and 4 differ from the 1 and 2 sent in RulesRemoved, so each list can only match
        // its own path.
        client.DeleteRules(new List<int> { 3, 4 }, deleteHandler);
        client.Validate(rules[0], validateHandler);
        client.SetIPsecEnabled(true);
        client.SetHttpsExemptionEnabled(true);
        client.SetNeighbourDiscoveryExemptionEnabled(true);
        client.SetIcmpExemptionEnabled(true);
        client.SetDhcpExemptionEnabled(true);
        client.SetCipherCategory(IPsecCipherCategory.Compatible);
        client.SetNatTraversal(IPsecNatTraversal.ServerBehindNat);

        Assert.True(client.GetIPsecEnabled());
        Assert.True(client.GetHttpsExemptionEnabled());
        Assert.True(client.GetNeighbourDiscoveryExemptionEnabled());
        Assert.True(client.GetIcmpExemptionEnabled());
        Assert.True(client.GetDhcpExemptionEnabled());
        Assert.Equal(IPsecCipherCategory.Strong, client.GetCipherCategory());
        Assert.Equal(IPsecNatTraversal.ClientAndServerBehindNat, client.GetNatTraversal());
        // All twenty calls the configurator received, in client order. The notifications go to the
        // observer, so they do not appear here.
        Assert.Equal(new[] { "Subscribe", "Unsubscribe", "AddRule", "UpdateRule", "DeleteRules", "Validate", "SetIPsecEnabled",
          "SetHttpsExemptionEnabled", "SetNeighbourDiscoveryExemptionEnabled", "SetIcmpExemptionEnabled", "SetDhcpExemptionEnabled",
          "SetCipherCategory", "SetNatTraversal", "GetIPsecEnabled", "GetHttpsExemptionEnabled", "GetNeighbourDiscoveryExemptionEnabled",
          "GetIcmpExemptionEnabled", "GetDhcpExemptionEnabled", "GetCipherCategory", "GetNatTraversal" }, Fake.Names(configurator));
        Assert.Same(serverObserver, Fake.Args(configurator, "Unsubscribe")[0]);
        Assert.Equivalent(rules, Fake.Args(observer, "RulesAdded")[0], strict: true);
        Assert.Equivalent(rules[0], Fake.Args(observer, "RuleChanged")[0], strict: true);
        Assert.Equal(new List<int> { 1, 2 }, Fake.Args(observer, "RulesRemoved")[0]);
        Assert.Equal(true, Fake.Args(observer, "StateChanged")[0]);
        Assert.Equivalent(rules[0], Fake.Args(configurator, "AddRule")[0], strict: true);
        Assert.Equal(EditIPsecResult.FailedInvalidEndPointFormat, Fake.Args(addHandler, "Done")[0]);
        Assert.Equivalent(rules[1], Fake.Args(configurator, "UpdateRule")[0], strict: true);
        Assert.Equal(EditIPsecResult.FailedRuleNotFound, Fake.Args(updateHandler, "Done")[0]);
        Assert.Equal(new List<int> { 3, 4 }, Fake.Args(configurator, "DeleteRules")[0]);
        Assert.Equal(new[] { "Done" }, Fake.Names(deleteHandler));
        Assert.Equivalent(rules[0], Fake.Args(configurator, "Validate")[0], strict: true);
        Assert.Equal(ValidateIPsecResult.FailedNoIdentityCertificate, Fake.Args(validateHandler, "Done")[0]);
        Assert.Equal(IPsecCipherCategory.Compatible, Fake.Args(configurator, "SetCipherCategory")[0]);
        Assert.Equal(IPsecNatTraversal.ServerBehindNat, Fake.Args(configurator, "SetNatTraversal")[0]);
      }
    }

    /// <summary>
    /// Covers certificate requests (one success, one failure), the three installs, deleting trusted
    /// certificates, and the two trusted-certificate notifications.
    /// </summary>
    [Fact]
    public void CertificatesAreRequestedInstalledDeletedAndObserved() {
      var certificates = new List<Certificate> { MakeCertificate(5, "printer"), MakeCertificate(6, "Corp CA") };
      // Counts GenerateCertificateRequest calls. The first, with created, gets Created and a path;
      // the second, with failed, gets Failed. Swapping the two client calls would swap their
      // outcomes.
      int requests = 0;
      ICertificateConfigurator configurator = Fake.Of<ICertificateConfigurator>((name, args) => {
        // The two file-based installs take their handler at args[1]. For one-argument methods
        // args.Length is 1, so this is null there and unused.
        var installHandler = args.Length > 1 ? args[1] as IInstallCertificateReplyHandler : null;
        switch (name) {
          case "GenerateCertificateRequest":
            var response = (ICertificateRequestCreatedResponse)args[0];
            if (++requests == 1) response.Created(@"C:\requests\printer.csr"); else response.Failed();
            break;
          // Done carries a result and six ints. Each install uses different numbers, so the check
          // shows every value arrives at its own position.
          case "InstallSignedIdentityCertificate": installHandler.Done(CertificateInstallResult.FailedInvalidFile, 1, 2, 3, 4, 5, 6); break;
          case "InstallTrustedCertificate": installHandler.Done(CertificateInstallResult.Failed, 7, 8, 9, 10, 11, 12); break;
          // The self-signed install has only the handler, at args[0]; the delete handler follows
          // the id list, at args[1].
          case "InstallSelfSignedIdentityCertificate": ((IInstallSelfSignedCertificateReplyHandler)args[0]).Done(CertificateInstallResult.Failed); break;
          case "DeleteTrustedCertificates": ((IDeleteTrustedCertificatesReplyHandler)args[1]).Done(DeleteTrustedCertificatesResult.SomeInUse); break;
        }
        return null;
      });
      var observer = Fake.Of<ICertificateNotifications>();
      var created = Fake.Of<ICertificateRequestCreatedResponse>();
      var failed = Fake.Of<ICertificateRequestCreatedResponse>();
      var signedHandler = Fake.Of<IInstallCertificateReplyHandler>();
      var trustedHandler = Fake.Of<IInstallCertificateReplyHandler>();
      var selfSignedHandler = Fake.Of<IInstallSelfSignedCertificateReplyHandler>();
      var deleteHandler = Fake.Of<IDeleteTrustedCertificatesReplyHandler>();
      using (var host = Host.ForSession(out _, configurator)) {
        ICertificateConfigurator client = host.Client.RegisterClient("panel").GetCertificateConfigurator();
        client.Subscribe("panel", observer);
        var serverObserver = (ICertificateNotifications)Fake.Args(configurator, "Subscribe")[1];
        serverObserver.TrustedCertificatesAdded(certificates);
        serverObserver.TrustedCertificatesRemoved(new List<int> { 5, 6 });
        client.Unsubscribe(observer);
        client.GenerateCertificateRequest(created);
        client.GenerateCertificateRequest(failed);
        client.InstallSignedIdentityCertificate("printer.cer", signedHandler);
        client.InstallTrustedCertificate(@"C:\certs\ca.cer", trustedHandler);
        client.InstallSelfSignedIdentityCertificate(selfSignedHandler);
        client.DeleteTrustedCertificates(new List<int> { 7, 8 }, deleteHandler);

        Assert.Equal("panel", Fake.Args(configurator, "Subscribe")[0]);
        Assert.Same(serverObserver, Fake.Args(configurator, "Unsubscribe")[0]);
        Assert.Equivalent(certificates, Fake.Args(observer, "TrustedCertificatesAdded")[0], strict: true);
        Assert.Equal(new List<int> { 5, 6 }, Fake.Args(observer, "TrustedCertificatesRemoved")[0]);
        Assert.Equal(@"C:\requests\printer.csr", Fake.Args(created, "Created")[0]);
        // Only Failed reached the second response, while created received Created with the path.
        Assert.Equal(new[] { "Failed" }, Fake.Names(failed));
        Assert.Equal("printer.cer", Fake.Args(configurator, "InstallSignedIdentityCertificate")[0]);
        Assert.Equal(new object[] { CertificateInstallResult.FailedInvalidFile, 1, 2, 3, 4, 5, 6 }, Fake.Args(signedHandler, "Done"));
        Assert.Equal(@"C:\certs\ca.cer", Fake.Args(configurator, "InstallTrustedCertificate")[0]);
        Assert.Equal(new object[] { CertificateInstallResult.Failed, 7, 8, 9, 10, 11, 12 }, Fake.Args(trustedHandler, "Done"));
        Assert.Equal(CertificateInstallResult.Failed, Fake.Args(selfSignedHandler, "Done")[0]);
        Assert.Equal(new List<int> { 7, 8 }, Fake.Args(configurator, "DeleteTrustedCertificates")[0]);
        Assert.Equal(DeleteTrustedCertificatesResult.SomeInUse, Fake.Args(deleteHandler, "Done")[0]);
      }
    }
  }
}
