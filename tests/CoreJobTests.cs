/*
 * Runs one test per group of service calls, each over a Host that serves fakes of the server
 * interfaces and whose Client side the test calls. Every test checks both directions: the values
 * that come back to the client, and, through Fake.Args and Fake.Names, the arguments and calls
 * that the server-side fakes recorded. Where a client passes an observer or reply handler, the
 * test calls the object the server side received and checks that the call reaches the client's own
 * fake.
 */
using System;
using System.Collections.Generic;
using Ixvera.IFace.Cosi;
using Xunit;
using DateTime = Ixvera.IFace.Datetime.DateTime;

namespace Ixvera.IFace.Cosi.Tests {
  /// <summary>The service's core jobs, each over a real connection.</summary>
  public class CoreJobTests {
    [Fact]
    public void ClientSessionIsRegisteredAndUnregistered() {
      using (var host = Host.ForSession(out IServerSession session)) {
        IServerSession client = host.Client.RegisterClient("panel");
        client.UnregisterClient();

        Assert.Equal("panel", Fake.Args(host.Server, "RegisterClient")[0]);
        // The array must match in length and order, so any extra call reaching the session, such
        // as a second UnregisterClient, fails the test.
        Assert.Equal(new[] { "UnregisterClient" }, Fake.Names(session));
      }
      // By here the using block has disposed the host, and a new connection attempt is expected to
      // throw; ThrowsAny accepts any exception type, derived ones included.
      Assert.ThrowsAny<Exception>(() => CosConnector.Connect());
    }

    [Fact]
    public void SessionAnswersQueriesForAnAdapter() {
      // SubnetMask and WinsServers stay unset, so the strict comparison and the two Null checks
      // below show that null fields come back as null.
      var ipSettings = new IpSettings {
        DhcpEnabled = false, Address = "192.0.2.10", DnsServers = new List<string> { "192.0.2.1", "192.0.2.2" },
      };
      IServerSession session = Fake.Returning<IServerSession>(
        "GetMasterDeviceIpaddress", "192.0.2.20", "GetAdapterIpV4Settings", ipSettings,
        "GetMacAddress", "00-11-22-33-44-55", "IsLinkstatusUp", true, "IsEngineCommandInterfaceUp", true,
        "IsLoginRequiredToViewSettings", true, "GetCodemeterServerEnabled", true);
      using (var host = new Host(Fake.Returning<ICos>("RegisterClient", session))) {
        IServerSession client = host.Client.RegisterClient("panel");

        // Each query passes a different NetworkUsage, so the argument checks below would catch an
        // argument sent to the wrong method or a mixed-up enum value.
        Assert.Equal("192.0.2.20", client.GetMasterDeviceIpaddress(NetworkUsage.RipunitDatapath));
        IpSettings read = client.GetAdapterIpV4Settings(NetworkUsage.EngineCmd);
        Assert.Equal("00-11-22-33-44-55", client.GetMacAddress(NetworkUsage.Service));
        Assert.True(client.IsLinkstatusUp(NetworkUsage.RipunitCmd));
        Assert.True(client.IsEngineCommandInterfaceUp());
        Assert.True(client.IsLoginRequiredToViewSettings());
        Assert.True(client.GetCodemeterServerEnabled());

        // With strict: true, the check also fails when the received object carries members the
        // expected one lacks; otherwise members are compared one by one by value.
        Assert.Equivalent(ipSettings, read, strict: true);
        Assert.Null(read.SubnetMask);
        Assert.Null(read.WinsServers);
        Assert.Equal(NetworkUsage.RipunitDatapath, Fake.Args(session, "GetMasterDeviceIpaddress")[0]);
        Assert.Equal(NetworkUsage.EngineCmd, Fake.Args(session, "GetAdapterIpV4Settings")[0]);
        Assert.Equal(NetworkUsage.Service, Fake.Args(session, "GetMacAddress")[0]);
        Assert.Equal(NetworkUsage.RipunitCmd, Fake.Args(session, "IsLinkstatusUp")[0]);
        Assert.Equal(new[] { "GetMasterDeviceIpaddress", "GetAdapterIpV4Settings", "GetMacAddress", "IsLinkstatusUp",
          "IsEngineCommandInterfaceUp", "IsLoginRequiredToViewSettings", "GetCodemeterServerEnabled" }, Fake.Names(session));
      }
    }

    [Fact]
    public void ResourcesAreReadObservedAndProvided() {
      var infos = new List<ResourceInfo> {
        new ResourceInfo { ResourceName = Resource.SystemDisk, FileSystem = FileSystem.Fat32, TotalSize = 512.5, FreeSize = 100.25 },
        new ResourceInfo { ResourceName = Resource.PhysicalMemory, TotalSize = 16, FreeSize = 4 },
      };
      var updates = new List<ResourceUpdate> {
        new ResourceUpdate { ResourceName = Resource.LogDisk, Status = ResourceStatus.Critical },
        new ResourceUpdate { ResourceName = Resource.TpDisk, Status = ResourceStatus.Low },
      };
      IResourceInformation information = Fake.Returning<IResourceInformation>("GetResourceInfo", infos);
      IRipunitsResourceProvider provider = Fake.Of<IRipunitsResourceProvider>();
      IServerSession session = Fake.Returning<IServerSession>("GetResourceInformation", information);
      var observer = Fake.Of<IResourceNotifications>();
      using (var host = new Host(Fake.Returning<ICos>("RegisterClient", session, "RegisterRipunitsResourceProvider", provider))) {
        IServerSession client = host.Client.RegisterClient("panel");

        Assert.Equivalent(infos, client.GetResourceInformation().GetResourceInfo(), strict: true);
        // Registering hands the session fake an object for this observer; calling it below must
        // bring the updates back to the client's observer fake.
        client.RegisterResourceObserver(observer);
        ((IResourceNotifications)Fake.Args(session, "RegisterResourceObserver")[0]).NotifyResourceUpdates(updates);
        // The provider returned here leads to the server's provider fake, and its call carries a
        // string and the list, both checked below.
        host.Client.RegisterRipunitsResourceProvider("rip1").SetResourceUpdates("unit-2", updates);

        Assert.Equivalent(updates, Fake.Args(observer, "NotifyResourceUpdates")[0], strict: true);
        Assert.Equal("rip1", Fake.Args(host.Server, "RegisterRipunitsResourceProvider")[0]);
        Assert.Equal("unit-2", Fake.Args(provider, "SetResourceUpdates")[0]);
        Assert.Equivalent(updates, Fake.Args(provider, "SetResourceUpdates")[1], strict: true);
      }
    }

    [Fact]
    public void ControllerHardwareIsReadAndSecureWipeAnswersDuringTheCall() {
      var processor = new ProcessorInformation { Name = "Xeon", NumberOfCores = 8 };
      // When InitiateSecureWipe runs on the server, this fake calls Done on the handler it was
      // given before returning. That call therefore travels back to the client while the client's
      // own call is still waiting for its reply.
      IControllerHardwareInformation hardware = Fake.Of<IControllerHardwareInformation>((name, args) => {
        if (name == "InitiateSecureWipe")
          ((IReplyHandler)args[0]).Done();
        return name == "GetControllerType" ? "PX-2" : name == "GetProcessorInformation" ? processor
          : name == "GetControllerHardwareHash" ? "9f2c" : name == "HasSecureWipe" ? (object)true : null;
      });
      var replyHandler = Fake.Of<IReplyHandler>();
      using (var host = Host.ForSession(out _, hardware)) {
        IControllerHardwareInformation client = host.Client.RegisterClient("panel").GetControllerHardwareInformation();

        Assert.Equal("PX-2", client.GetControllerType());
        Assert.Equivalent(processor, client.GetProcessorInformation(), strict: true);
        Assert.Equal("9f2c", client.GetControllerHardwareHash());
        Assert.True(client.HasSecureWipe());
        client.InitiateSecureWipe(replyHandler);

        // Done is the only call recorded on the client's handler, so the call made during
        // InitiateSecureWipe arrived exactly once.
        Assert.Equal(new[] { "Done" }, Fake.Names(replyHandler));
      }
    }

    [Fact]
    public void DateTimeAndTimeZonesAreReadAndWritten() {
      // All six parts differ from one another and from set below, so a swapped or dropped field
      // shows up in the comparisons.
      var now = new DateTime(2026, 12, 13, 15, 30, 45);
      var zones = new List<string> { "Europe/Berlin", "Asia/Tokyo" };
      IDateTimeSettings settings = Fake.Returning<IDateTimeSettings>(
        "GetDateTime", now, "GetTimeZone", "Asia/Tokyo", "GetAllTimeZones", zones);
      using (var host = Host.ForSession(out _, settings)) {
        IDateTimeSettings client = host.Client.RegisterClient("panel").GetDateTimeSettings();
        var set = new DateTime(2027, 1, 2, 3, 4, 5);
        client.SetDateTime(set);
        client.SetTimeZone("Europe/Berlin");

        Assert.Equivalent(now, client.GetDateTime(), strict: true);
        Assert.Equal("Asia/Tokyo", client.GetTimeZone());
        Assert.Equal(zones, client.GetAllTimeZones());
        Assert.Equivalent(set, Fake.Args(settings, "SetDateTime")[0], strict: true);
        Assert.Equal("Europe/Berlin", Fake.Args(settings, "SetTimeZone")[0]);
      }
    }

    [Fact]
    public void UsbDrivesAreControlledAndObserved() {
      IUsbControl usb = Fake.Returning<IUsbControl>("GetUsbDrives", new List<string> { "E:", "F:" },
        "GetUsbDriveStatus", UsbStatus.ReadOnly, "EjectUsbDrive", UsbEjectStatus.DeviceInUse,
        "SetUsbStorageDevicesEnabled", true, "GetUsbStorageDevicesEnabled", true);
      var observer = Fake.Of<IUsbDriveNotifications>();
      using (var host = Host.ForSession(out IServerSession session, usb)) {
        IServerSession clientSession = host.Client.RegisterClient("panel");
        IUsbControl client = clientSession.GetUsbControl();

        Assert.Equal(new List<string> { "E:", "F:" }, client.GetUsbDrives());
        Assert.Equal(UsbStatus.ReadOnly, client.GetUsbDriveStatus("E:"));
        Assert.Equal(UsbEjectStatus.DeviceInUse, client.EjectUsbDrive("F:"));
        Assert.True(client.SetUsbStorageDevicesEnabled(true));
        Assert.True(client.GetUsbStorageDevicesEnabled());
        // As with the resource observer, the object the session receives here is called below and
        // must reach the client's fake.
        clientSession.RegisterUsbDriveObserver(observer);
        ((IUsbDriveNotifications)Fake.Args(session, "RegisterUsbDriveObserver")[0]).NotifyUsbDrivesChanged();

        Assert.Equal("E:", Fake.Args(usb, "GetUsbDriveStatus")[0]);
        Assert.Equal("F:", Fake.Args(usb, "EjectUsbDrive")[0]);
        Assert.Equal(true, Fake.Args(usb, "SetUsbStorageDevicesEnabled")[0]);
        Assert.Equal(new[] { "NotifyUsbDrivesChanged" }, Fake.Names(observer));
      }
    }

    [Fact]
    public void ServicesAreStartedStoppedAndObserved() {
      IService service = Fake.Of<IService>();
      IServiceControl control = Fake.Returning<IServiceControl>("RegisterService", service);
      var observer = Fake.Of<IServiceObserver>();
      using (var host = Host.ForSession(out _, control)) {
        // The observer passed here is a client object; the server fake receives its own object for
        // it as the second argument.
        IService client = host.Client.RegisterClient("panel").GetServiceControl().RegisterService("http_service", observer);
        client.StartService();
        client.StopService();
        var serverObserver = (IServiceObserver)Fake.Args(control, "RegisterService")[1];
        serverObserver.ServiceStarted();
        serverObserver.ServiceStopped();
        client.Unregister(observer);

        Assert.Equal("http_service", Fake.Args(control, "RegisterService")[0]);
        Assert.Equal(new[] { "StartService", "StopService", "Unregister" }, Fake.Names(service));
        // Same demands identity: the observer passed back in Unregister must arrive as the very
        // object the server received in RegisterService, not a second one for the same client
        // observer.
        Assert.Same(serverObserver, Fake.Args(service, "Unregister")[0]);
        Assert.Equal(new[] { "ServiceStarted", "ServiceStopped" }, Fake.Names(observer));
      }
    }
  }
}
