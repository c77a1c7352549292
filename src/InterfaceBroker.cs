/*
 * Builds the proxy and stub objects for a fixed set of interface types, and unwraps stubs back to
 * the implementations they carry. Each interface has three methods: one for a proxy, one for a
 * stub and one that reads a stub's Instance. Proxy factories pass an int id, a ConnectionHandler
 * and an IInterfaceBrokers straight to the matching proxy constructor. Stub factories take the
 * same three values, with an extra key in front and the typed implementation at the end. The class
 * holds no fields, so calls need no set order. Since every method is virtual, a subclass can
 * replace the types built for any single interface.
 */
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi {
  /// <summary>
  /// Has no constructor and no fields, so a plain new InterfaceBroker() is ready to use, and one
  /// instance can serve any number of callers. Each of the 46 interfaces gets the same three-method
  /// group, in the same order: proxy, stub, instance getter.
  /// </summary>
  public class InterfaceBroker {

    /// <summary>
    /// Builds a new CosProxy on each call, so two calls with equal arguments give two separate
    /// objects. This class keeps no cache or registry of proxies by id.
    /// </summary>
    public virtual IProxy MakeCosProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // Passes the arguments in declaration order: id, then ch, then brokers. A subclass override
      // that builds its own proxy type has to return something assignable to IProxy.
      return new CosProxy(id, ch, brokers);
    }

    /// <summary>
    /// The stub factory takes a key before the id and the typed ICos implementation after the
    /// brokers. The key is typed as object, so any reference or boxed value fits, and nothing here
    /// checks it.
    /// </summary>
    public virtual IStub MakeCosStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      ICos instance)
    {
      // Forwards all five arguments unchanged to the CosStub constructor, including a null key or
      // instance. Any checks on them are up to that constructor.
      return new CosStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Unwraps a stub into its ICos implementation. The as operator gives null when the stub is not
    /// a CosStub, or when stub itself is null.
    /// </summary>
    public virtual ICos GetCosInstance(IStub stub) {
      // If the as conversion produced null, reading .Instance throws a NullReferenceException
      // rather than an InvalidCastException. For example, passing a ServerSessionStub here fails
      // at this member access.
      return (stub as CosStub).Instance;
    }

    /// <summary>
    /// Same proxy pattern for IPrivateNetworkSettings. Each call gives a fresh
    /// PrivateNetworkSettingsProxy built from id, ch and brokers.
    /// </summary>
    public virtual IProxy MakePrivateNetworkSettingsProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new PrivateNetworkSettingsProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps a local IPrivateNetworkSettings in a new PrivateNetworkSettingsStub, with key first
    /// and the implementation last.
    /// </summary>
    public virtual IStub MakePrivateNetworkSettingsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IPrivateNetworkSettings instance)
    {
      return new PrivateNetworkSettingsStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Works only on a PrivateNetworkSettingsStub; any other IStub, or null, ends in a
    /// NullReferenceException at the Instance read.
    /// </summary>
    public virtual IPrivateNetworkSettings GetPrivateNetworkSettingsInstance(IStub stub) {
      return (stub as PrivateNetworkSettingsStub).Instance;
    }

    /// <summary>
    /// Builds a ServerSessionProxy from the id, the ConnectionHandler and the brokers collection,
    /// in that order.
    /// </summary>
    public virtual IProxy MakeServerSessionProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new ServerSessionProxy(id, ch, brokers);
    }

    /// <summary>
    /// Pairs with MakeServerSessionProxy. The stub side also receives the IServerSession object
    /// that the stub exposes as Instance.
    /// </summary>
    public virtual IStub MakeServerSessionStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IServerSession instance)
    {
      return new ServerSessionStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Downcasts with as, so a stub created by a different Make*Stub method in this class does not
    /// match here and the member access throws.
    /// </summary>
    public virtual IServerSession GetServerSessionInstance(IStub stub) {
      return (stub as ServerSessionStub).Instance;
    }

    /// <summary>
    /// The ReplyHandler group uses the general IReplyHandler type. The more specific reply handlers
    /// further down (Windows activation, IPsec, smart card, certificate) each have their own proxy
    /// and stub classes.
    /// </summary>
    public virtual IProxy MakeReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new ReplyHandlerProxy(id, ch, brokers);
    }

    /// <summary>
    /// Creates a ReplyHandlerStub around the given IReplyHandler. A stub built for one of the
    /// specific reply handler interfaces is a different class and is not accepted by
    /// GetReplyHandlerInstance.
    /// </summary>
    public virtual IStub MakeReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IReplyHandler instance)
    {
      return new ReplyHandlerStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Reads Instance from a ReplyHandlerStub, typed as IReplyHandler.
    /// </summary>
    public virtual IReplyHandler GetReplyHandlerInstance(IStub stub) {
      return (stub as ReplyHandlerStub).Instance;
    }

    /// <summary>
    /// Builds a WindowsActivationControlProxy. Its reply counterpart is the separate
    /// WindowsActivationReplyHandler group just below.
    /// </summary>
    public virtual IProxy MakeWindowsActivationControlProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new WindowsActivationControlProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IWindowsActivationControl implementation. The argument order matches every other
    /// stub factory in this class.
    /// </summary>
    public virtual IStub MakeWindowsActivationControlStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IWindowsActivationControl instance)
    {
      return new WindowsActivationControlStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Needs a WindowsActivationControlStub. A WindowsActivationReplyHandlerStub does not qualify,
    /// even though the names are close.
    /// </summary>
    public virtual IWindowsActivationControl GetWindowsActivationControlInstance(IStub stub) {
      return (stub as WindowsActivationControlStub).Instance;
    }

    /// <summary>
    /// Proxy factory for IWindowsActivationReplyHandler, independent of the control proxy above.
    /// Each one is built on its own call.
    /// </summary>
    public virtual IProxy MakeWindowsActivationReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new WindowsActivationReplyHandlerProxy(id, ch, brokers);
    }

    /// <summary>
    /// Builds the stub for IWindowsActivationReplyHandler around the supplied implementation.
    /// </summary>
    public virtual IStub MakeWindowsActivationReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IWindowsActivationReplyHandler instance)
    {
      return new WindowsActivationReplyHandlerStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Returns the IWindowsActivationReplyHandler held by a WindowsActivationReplyHandlerStub, or
    /// throws NullReferenceException for any other stub type.
    /// </summary>
    public virtual IWindowsActivationReplyHandler GetWindowsActivationReplyHandlerInstance(IStub stub) {
      return (stub as WindowsActivationReplyHandlerStub).Instance;
    }

    /// <summary>
    /// Builds a ControllerHardwareInformationProxy from the three shared proxy arguments.
    /// </summary>
    public virtual IProxy MakeControllerHardwareInformationProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new ControllerHardwareInformationProxy(id, ch, brokers);
    }

    /// <summary>
    /// Builds a ControllerHardwareInformationStub. A null instance is passed through as is.
    /// </summary>
    public virtual IStub MakeControllerHardwareInformationStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IControllerHardwareInformation instance)
    {
      return new ControllerHardwareInformationStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Unwraps a ControllerHardwareInformationStub to its IControllerHardwareInformation.
    /// </summary>
    public virtual IControllerHardwareInformation GetControllerHardwareInformationInstance(IStub stub) {
      return (stub as ControllerHardwareInformationStub).Instance;
    }

    /// <summary>
    /// DateTimeSettings proxy factory, following the same id, ch, brokers order.
    /// </summary>
    public virtual IProxy MakeDateTimeSettingsProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new DateTimeSettingsProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IDateTimeSettings implementation in a new DateTimeSettingsStub on each call.
    /// </summary>
    public virtual IStub MakeDateTimeSettingsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IDateTimeSettings instance)
    {
      return new DateTimeSettingsStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Reads Instance after an as cast to DateTimeSettingsStub. The result is typed
    /// IDateTimeSettings.
    /// </summary>
    public virtual IDateTimeSettings GetDateTimeSettingsInstance(IStub stub) {
      return (stub as DateTimeSettingsStub).Instance;
    }

    /// <summary>
    /// FilesharingManagement proxy factory, returning a new FilesharingManagementProxy.
    /// </summary>
    public virtual IProxy MakeFilesharingManagementProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new FilesharingManagementProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IFilesharingManagement implementation, passing key, id, ch, brokers and instance in
    /// order.
    /// </summary>
    public virtual IStub MakeFilesharingManagementStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IFilesharingManagement instance)
    {
      return new FilesharingManagementStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Works only on FilesharingManagementStub objects.
    /// </summary>
    public virtual IFilesharingManagement GetFilesharingManagementInstance(IStub stub) {
      return (stub as FilesharingManagementStub).Instance;
    }

    /// <summary>
    /// ProxySettingsNotifications is its own interface, apart from ProxySettings further down. This
    /// method builds only the notifications proxy.
    /// </summary>
    public virtual IProxy MakeProxySettingsNotificationsProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new ProxySettingsNotificationsProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IProxySettingsNotifications. Do not mix it up with MakeProxySettingsStub, which
    /// takes an IProxySettings.
    /// </summary>
    public virtual IStub MakeProxySettingsNotificationsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IProxySettingsNotifications instance)
    {
      return new ProxySettingsNotificationsStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Accepts only a ProxySettingsNotificationsStub; a ProxySettingsStub passed here throws at the
    /// Instance read.
    /// </summary>
    public virtual IProxySettingsNotifications GetProxySettingsNotificationsInstance(IStub stub) {
      return (stub as ProxySettingsNotificationsStub).Instance;
    }

    /// <summary>
    /// NetworkSettings proxy factory. PrivateNetworkSettings near the top of the class uses
    /// separate types.
    /// </summary>
    public virtual IProxy MakeNetworkSettingsProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new NetworkSettingsProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an INetworkSettings implementation in a NetworkSettingsStub.
    /// </summary>
    public virtual IStub MakeNetworkSettingsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      INetworkSettings instance)
    {
      return new NetworkSettingsStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Downcasts to NetworkSettingsStub. A PrivateNetworkSettingsStub does not match here.
    /// </summary>
    public virtual INetworkSettings GetNetworkSettingsInstance(IStub stub) {
      return (stub as NetworkSettingsStub).Instance;
    }

    /// <summary>
    /// ResourceInformation proxy factory. The ResourceNotifications group further down is a
    /// separate interface.
    /// </summary>
    public virtual IProxy MakeResourceInformationProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new ResourceInformationProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IResourceInformation implementation.
    /// </summary>
    public virtual IStub MakeResourceInformationStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IResourceInformation instance)
    {
      return new ResourceInformationStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Returns the IResourceInformation held by a ResourceInformationStub.
    /// </summary>
    public virtual IResourceInformation GetResourceInformationInstance(IStub stub) {
      return (stub as ResourceInformationStub).Instance;
    }

    /// <summary>
    /// UsbControl proxy factory. UsbDriveNotifications has its own group.
    /// </summary>
    public virtual IProxy MakeUsbControlProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new UsbControlProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IUsbControl implementation in a new UsbControlStub.
    /// </summary>
    public virtual IStub MakeUsbControlStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IUsbControl instance)
    {
      return new UsbControlStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Needs a UsbControlStub; any other stub class gives a NullReferenceException.
    /// </summary>
    public virtual IUsbControl GetUsbControlInstance(IStub stub) {
      return (stub as UsbControlStub).Instance;
    }

    /// <summary>
    /// ServiceControl proxy factory. It is distinct from both the Service group and the
    /// ServiceObserver group.
    /// </summary>
    public virtual IProxy MakeServiceControlProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new ServiceControlProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IServiceControl implementation.
    /// </summary>
    public virtual IStub MakeServiceControlStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IServiceControl instance)
    {
      return new ServiceControlStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Only a ServiceControlStub matches; a ServiceStub does not.
    /// </summary>
    public virtual IServiceControl GetServiceControlInstance(IStub stub) {
      return (stub as ServiceControlStub).Instance;
    }

    /// <summary>
    /// Builds a ServiceProxy for IService. Here the word Proxy is only the role suffix, and the
    /// interface name is Service.
    /// </summary>
    public virtual IProxy MakeServiceProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new ServiceProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IService implementation in a ServiceStub.
    /// </summary>
    public virtual IStub MakeServiceStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IService instance)
    {
      return new ServiceStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Downcasts to ServiceStub and returns its IService Instance.
    /// </summary>
    public virtual IService GetServiceInstance(IStub stub) {
      return (stub as ServiceStub).Instance;
    }

    /// <summary>
    /// PortControl proxy factory, built from the three shared arguments.
    /// </summary>
    public virtual IProxy MakePortControlProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new PortControlProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IPortControl implementation.
    /// </summary>
    public virtual IStub MakePortControlStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IPortControl instance)
    {
      return new PortControlStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Returns the IPortControl held by a PortControlStub.
    /// </summary>
    public virtual IPortControl GetPortControlInstance(IStub stub) {
      return (stub as PortControlStub).Instance;
    }

    /// <summary>
    /// NetworkAdapter proxy factory.
    /// </summary>
    public virtual IProxy MakeNetworkAdapterProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new NetworkAdapterProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an INetworkAdapter implementation in a NetworkAdapterStub.
    /// </summary>
    public virtual IStub MakeNetworkAdapterStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      INetworkAdapter instance)
    {
      return new NetworkAdapterStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Only a NetworkAdapterStub gives a result; other stubs throw on the Instance read.
    /// </summary>
    public virtual INetworkAdapter GetNetworkAdapterInstance(IStub stub) {
      return (stub as NetworkAdapterStub).Instance;
    }

    /// <summary>
    /// For the IProxySettings interface, so the class name ProxySettingsProxy is the interface name
    /// ProxySettings with the role suffix Proxy added.
    /// </summary>
    public virtual IProxy MakeProxySettingsProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new ProxySettingsProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IProxySettings implementation in a ProxySettingsStub.
    /// </summary>
    public virtual IStub MakeProxySettingsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IProxySettings instance)
    {
      return new ProxySettingsStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Downcasts to ProxySettingsStub; a ProxySettingsNotificationsStub does not match.
    /// </summary>
    public virtual IProxySettings GetProxySettingsInstance(IStub stub) {
      return (stub as ProxySettingsStub).Instance;
    }

    /// <summary>
    /// ResourceNotifications proxy factory, apart from the ResourceInformation group.
    /// </summary>
    public virtual IProxy MakeResourceNotificationsProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new ResourceNotificationsProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IResourceNotifications implementation.
    /// </summary>
    public virtual IStub MakeResourceNotificationsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IResourceNotifications instance)
    {
      return new ResourceNotificationsStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Returns the IResourceNotifications held by a ResourceNotificationsStub.
    /// </summary>
    public virtual IResourceNotifications GetResourceNotificationsInstance(IStub stub) {
      return (stub as ResourceNotificationsStub).Instance;
    }

    /// <summary>
    /// UsbDriveNotifications proxy factory.
    /// </summary>
    public virtual IProxy MakeUsbDriveNotificationsProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new UsbDriveNotificationsProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IUsbDriveNotifications implementation.
    /// </summary>
    public virtual IStub MakeUsbDriveNotificationsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IUsbDriveNotifications instance)
    {
      return new UsbDriveNotificationsStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Needs a UsbDriveNotificationsStub; a UsbControlStub gives a NullReferenceException here.
    /// </summary>
    public virtual IUsbDriveNotifications GetUsbDriveNotificationsInstance(IStub stub) {
      return (stub as UsbDriveNotificationsStub).Instance;
    }

    /// <summary>
    /// ServiceObserver proxy factory.
    /// </summary>
    public virtual IProxy MakeServiceObserverProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new ServiceObserverProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IServiceObserver implementation in a ServiceObserverStub.
    /// </summary>
    public virtual IStub MakeServiceObserverStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IServiceObserver instance)
    {
      return new ServiceObserverStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Downcasts to ServiceObserverStub and returns the IServiceObserver.
    /// </summary>
    public virtual IServiceObserver GetServiceObserverInstance(IStub stub) {
      return (stub as ServiceObserverStub).Instance;
    }

    /// <summary>
    /// TestReplies proxy factory, with the same shape as every other group.
    /// </summary>
    public virtual IProxy MakeTestRepliesProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new TestRepliesProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an ITestReplies implementation.
    /// </summary>
    public virtual IStub MakeTestRepliesStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      ITestReplies instance)
    {
      return new TestRepliesStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Returns the ITestReplies held by a TestRepliesStub.
    /// </summary>
    public virtual ITestReplies GetTestRepliesInstance(IStub stub) {
      return (stub as TestRepliesStub).Instance;
    }

    /// <summary>
    /// NetworkStatusNotifications proxy factory.
    /// </summary>
    public virtual IProxy MakeNetworkStatusNotificationsProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new NetworkStatusNotificationsProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an INetworkStatusNotifications implementation.
    /// </summary>
    public virtual IStub MakeNetworkStatusNotificationsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      INetworkStatusNotifications instance)
    {
      return new NetworkStatusNotificationsStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Only a NetworkStatusNotificationsStub matches.
    /// </summary>
    public virtual INetworkStatusNotifications GetNetworkStatusNotificationsInstance(IStub stub) {
      return (stub as NetworkStatusNotificationsStub).Instance;
    }

    /// <summary>
    /// Settings proxy factory for the plain ISettings interface. The other *Settings groups use
    /// their own types.
    /// </summary>
    public virtual IProxy MakeSettingsProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new SettingsProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an ISettings implementation in a SettingsStub.
    /// </summary>
    public virtual IStub MakeSettingsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      ISettings instance)
    {
      return new SettingsStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Downcasts to SettingsStub. Stubs of DateTimeSettings, NetworkSettings or ProxySettings do
    /// not match.
    /// </summary>
    public virtual ISettings GetSettingsInstance(IStub stub) {
      return (stub as SettingsStub).Instance;
    }

    /// <summary>
    /// NamespaceReservationConfigurator proxy factory.
    /// </summary>
    public virtual IProxy MakeNamespaceReservationConfiguratorProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new NamespaceReservationConfiguratorProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an INamespaceReservationConfigurator implementation.
    /// </summary>
    public virtual IStub MakeNamespaceReservationConfiguratorStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      INamespaceReservationConfigurator instance)
    {
      return new NamespaceReservationConfiguratorStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Returns the INamespaceReservationConfigurator held by its stub.
    /// </summary>
    public virtual INamespaceReservationConfigurator GetNamespaceReservationConfiguratorInstance(IStub stub) {
      return (stub as NamespaceReservationConfiguratorStub).Instance;
    }

    /// <summary>
    /// Firewall proxy factory.
    /// </summary>
    public virtual IProxy MakeFirewallProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new FirewallProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IFirewall implementation in a FirewallStub.
    /// </summary>
    public virtual IStub MakeFirewallStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IFirewall instance)
    {
      return new FirewallStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Needs a FirewallStub.
    /// </summary>
    public virtual IFirewall GetFirewallInstance(IStub stub) {
      return (stub as FirewallStub).Instance;
    }

    /// <summary>
    /// WebServer proxy factory.
    /// </summary>
    public virtual IProxy MakeWebServerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new WebServerProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IWebServer implementation.
    /// </summary>
    public virtual IStub MakeWebServerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IWebServer instance)
    {
      return new WebServerStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Downcasts to WebServerStub and returns its IWebServer.
    /// </summary>
    public virtual IWebServer GetWebServerInstance(IStub stub) {
      return (stub as WebServerStub).Instance;
    }

    /// <summary>
    /// IPsecConfigurator proxy factory. The next three groups (EditIPsecReplyHandler,
    /// ValidateIPsecReplyHandler, IPsecNotifications) are separate interfaces with their own types.
    /// </summary>
    public virtual IProxy MakeIPsecConfiguratorProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new IPsecConfiguratorProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IIPsecConfigurator implementation.
    /// </summary>
    public virtual IStub MakeIPsecConfiguratorStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IIPsecConfigurator instance)
    {
      return new IPsecConfiguratorStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Only an IPsecConfiguratorStub matches; stubs from the other IPsec groups throw here.
    /// </summary>
    public virtual IIPsecConfigurator GetIPsecConfiguratorInstance(IStub stub) {
      return (stub as IPsecConfiguratorStub).Instance;
    }

    /// <summary>
    /// EditIPsecReplyHandler proxy factory.
    /// </summary>
    public virtual IProxy MakeEditIPsecReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new EditIPsecReplyHandlerProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IEditIPsecReplyHandler implementation.
    /// </summary>
    public virtual IStub MakeEditIPsecReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IEditIPsecReplyHandler instance)
    {
      return new EditIPsecReplyHandlerStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Needs an EditIPsecReplyHandlerStub; a ValidateIPsecReplyHandlerStub does not match.
    /// </summary>
    public virtual IEditIPsecReplyHandler GetEditIPsecReplyHandlerInstance(IStub stub) {
      return (stub as EditIPsecReplyHandlerStub).Instance;
    }

    /// <summary>
    /// ValidateIPsecReplyHandler proxy factory.
    /// </summary>
    public virtual IProxy MakeValidateIPsecReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new ValidateIPsecReplyHandlerProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IValidateIPsecReplyHandler implementation.
    /// </summary>
    public virtual IStub MakeValidateIPsecReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IValidateIPsecReplyHandler instance)
    {
      return new ValidateIPsecReplyHandlerStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Returns the IValidateIPsecReplyHandler held by its stub.
    /// </summary>
    public virtual IValidateIPsecReplyHandler GetValidateIPsecReplyHandlerInstance(IStub stub) {
      return (stub as ValidateIPsecReplyHandlerStub).Instance;
    }

    /// <summary>
    /// IPsecNotifications proxy factory.
    /// </summary>
    public virtual IProxy MakeIPsecNotificationsProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new IPsecNotificationsProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IIPsecNotifications implementation.
    /// </summary>
    public virtual IStub MakeIPsecNotificationsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IIPsecNotifications instance)
    {
      return new IPsecNotificationsStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Downcasts to IPsecNotificationsStub.
    /// </summary>
    public virtual IIPsecNotifications GetIPsecNotificationsInstance(IStub stub) {
      return (stub as IPsecNotificationsStub).Instance;
    }

    /// <summary>
    /// Ntp proxy factory.
    /// </summary>
    public virtual IProxy MakeNtpProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new NtpProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an INtp implementation in an NtpStub.
    /// </summary>
    public virtual IStub MakeNtpStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      INtp instance)
    {
      return new NtpStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Returns the INtp held by an NtpStub.
    /// </summary>
    public virtual INtp GetNtpInstance(IStub stub) {
      return (stub as NtpStub).Instance;
    }

    /// <summary>
    /// IntegrityCheck proxy factory.
    /// </summary>
    public virtual IProxy MakeIntegrityCheckProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new IntegrityCheckProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IIntegrityCheck implementation.
    /// </summary>
    public virtual IStub MakeIntegrityCheckStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IIntegrityCheck instance)
    {
      return new IntegrityCheckStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Needs an IntegrityCheckStub.
    /// </summary>
    public virtual IIntegrityCheck GetIntegrityCheckInstance(IStub stub) {
      return (stub as IntegrityCheckStub).Instance;
    }

    /// <summary>
    /// RipunitsResourceProvider proxy factory.
    /// </summary>
    public virtual IProxy MakeRipunitsResourceProviderProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new RipunitsResourceProviderProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IRipunitsResourceProvider implementation.
    /// </summary>
    public virtual IStub MakeRipunitsResourceProviderStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IRipunitsResourceProvider instance)
    {
      return new RipunitsResourceProviderStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Returns the IRipunitsResourceProvider held by its stub.
    /// </summary>
    public virtual IRipunitsResourceProvider GetRipunitsResourceProviderInstance(IStub stub) {
      return (stub as RipunitsResourceProviderStub).Instance;
    }

    /// <summary>
    /// SecureChannelConfigurator proxy factory.
    /// </summary>
    public virtual IProxy MakeSecureChannelConfiguratorProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new SecureChannelConfiguratorProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an ISecureChannelConfigurator implementation.
    /// </summary>
    public virtual IStub MakeSecureChannelConfiguratorStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      ISecureChannelConfigurator instance)
    {
      return new SecureChannelConfiguratorStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Downcasts to SecureChannelConfiguratorStub.
    /// </summary>
    public virtual ISecureChannelConfigurator GetSecureChannelConfiguratorInstance(IStub stub) {
      return (stub as SecureChannelConfiguratorStub).Instance;
    }

    /// <summary>
    /// CertificateRequestCreatedResponse proxy factory.
    /// </summary>
    public virtual IProxy MakeCertificateRequestCreatedResponseProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new CertificateRequestCreatedResponseProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an ICertificateRequestCreatedResponse implementation.
    /// </summary>
    public virtual IStub MakeCertificateRequestCreatedResponseStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      ICertificateRequestCreatedResponse instance)
    {
      return new CertificateRequestCreatedResponseStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Only a CertificateRequestCreatedResponseStub matches.
    /// </summary>
    public virtual ICertificateRequestCreatedResponse GetCertificateRequestCreatedResponseInstance(IStub stub) {
      return (stub as CertificateRequestCreatedResponseStub).Instance;
    }

    /// <summary>
    /// SmartCardsServer proxy factory. SmartCardsClient further down is a separate interface.
    /// </summary>
    public virtual IProxy MakeSmartCardsServerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new SmartCardsServerProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an ISmartCardsServer implementation.
    /// </summary>
    public virtual IStub MakeSmartCardsServerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      ISmartCardsServer instance)
    {
      return new SmartCardsServerStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Needs a SmartCardsServerStub; a SmartCardsClientStub throws here.
    /// </summary>
    public virtual ISmartCardsServer GetSmartCardsServerInstance(IStub stub) {
      return (stub as SmartCardsServerStub).Instance;
    }

    /// <summary>
    /// TestSmartCardReplyHandler proxy factory.
    /// </summary>
    public virtual IProxy MakeTestSmartCardReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new TestSmartCardReplyHandlerProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an ITestSmartCardReplyHandler implementation.
    /// </summary>
    public virtual IStub MakeTestSmartCardReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      ITestSmartCardReplyHandler instance)
    {
      return new TestSmartCardReplyHandlerStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Returns the ITestSmartCardReplyHandler held by its stub.
    /// </summary>
    public virtual ITestSmartCardReplyHandler GetTestSmartCardReplyHandlerInstance(IStub stub) {
      return (stub as TestSmartCardReplyHandlerStub).Instance;
    }

    /// <summary>
    /// TestNfcCardReplyHandler proxy factory, separate from the smart card test handler.
    /// </summary>
    public virtual IProxy MakeTestNfcCardReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new TestNfcCardReplyHandlerProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an ITestNfcCardReplyHandler implementation.
    /// </summary>
    public virtual IStub MakeTestNfcCardReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      ITestNfcCardReplyHandler instance)
    {
      return new TestNfcCardReplyHandlerStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Only a TestNfcCardReplyHandlerStub matches.
    /// </summary>
    public virtual ITestNfcCardReplyHandler GetTestNfcCardReplyHandlerInstance(IStub stub) {
      return (stub as TestNfcCardReplyHandlerStub).Instance;
    }

    /// <summary>
    /// CheckPinCodeReplyHandler proxy factory.
    /// </summary>
    public virtual IProxy MakeCheckPinCodeReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new CheckPinCodeReplyHandlerProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an ICheckPinCodeReplyHandler implementation.
    /// </summary>
    public virtual IStub MakeCheckPinCodeReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      ICheckPinCodeReplyHandler instance)
    {
      return new CheckPinCodeReplyHandlerStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Returns the ICheckPinCodeReplyHandler held by its stub.
    /// </summary>
    public virtual ICheckPinCodeReplyHandler GetCheckPinCodeReplyHandlerInstance(IStub stub) {
      return (stub as CheckPinCodeReplyHandlerStub).Instance;
    }

    /// <summary>
    /// SmartCardsClient proxy factory.
    /// </summary>
    public virtual IProxy MakeSmartCardsClientProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new SmartCardsClientProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an ISmartCardsClient implementation.
    /// </summary>
    public virtual IStub MakeSmartCardsClientStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      ISmartCardsClient instance)
    {
      return new SmartCardsClientStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Downcasts to SmartCardsClientStub.
    /// </summary>
    public virtual ISmartCardsClient GetSmartCardsClientInstance(IStub stub) {
      return (stub as SmartCardsClientStub).Instance;
    }

    /// <summary>
    /// CertificateConfigurator proxy factory. The certificate groups after it each have their own
    /// types.
    /// </summary>
    public virtual IProxy MakeCertificateConfiguratorProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new CertificateConfiguratorProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an ICertificateConfigurator implementation.
    /// </summary>
    public virtual IStub MakeCertificateConfiguratorStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      ICertificateConfigurator instance)
    {
      return new CertificateConfiguratorStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Needs a CertificateConfiguratorStub.
    /// </summary>
    public virtual ICertificateConfigurator GetCertificateConfiguratorInstance(IStub stub) {
      return (stub as CertificateConfiguratorStub).Instance;
    }

    /// <summary>
    /// CertificateNotifications proxy factory.
    /// </summary>
    public virtual IProxy MakeCertificateNotificationsProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new CertificateNotificationsProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an ICertificateNotifications implementation.
    /// </summary>
    public virtual IStub MakeCertificateNotificationsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      ICertificateNotifications instance)
    {
      return new CertificateNotificationsStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Returns the ICertificateNotifications held by its stub.
    /// </summary>
    public virtual ICertificateNotifications GetCertificateNotificationsInstance(IStub stub) {
      return (stub as CertificateNotificationsStub).Instance;
    }

    /// <summary>
    /// InstallCertificateReplyHandler proxy factory, separate from the self-signed variant below.
    /// </summary>
    public virtual IProxy MakeInstallCertificateReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new InstallCertificateReplyHandlerProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IInstallCertificateReplyHandler implementation.
    /// </summary>
    public virtual IStub MakeInstallCertificateReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IInstallCertificateReplyHandler instance)
    {
      return new InstallCertificateReplyHandlerStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Only an InstallCertificateReplyHandlerStub matches; the self-signed stub does not.
    /// </summary>
    public virtual IInstallCertificateReplyHandler GetInstallCertificateReplyHandlerInstance(IStub stub) {
      return (stub as InstallCertificateReplyHandlerStub).Instance;
    }

    /// <summary>
    /// InstallSelfSignedCertificateReplyHandler proxy factory.
    /// </summary>
    public virtual IProxy MakeInstallSelfSignedCertificateReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new InstallSelfSignedCertificateReplyHandlerProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IInstallSelfSignedCertificateReplyHandler implementation.
    /// </summary>
    public virtual IStub MakeInstallSelfSignedCertificateReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IInstallSelfSignedCertificateReplyHandler instance)
    {
      return new InstallSelfSignedCertificateReplyHandlerStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Returns the IInstallSelfSignedCertificateReplyHandler held by its stub.
    /// </summary>
    public virtual IInstallSelfSignedCertificateReplyHandler GetInstallSelfSignedCertificateReplyHandlerInstance(IStub stub) {
      return (stub as InstallSelfSignedCertificateReplyHandlerStub).Instance;
    }

    /// <summary>
    /// DeleteTrustedCertificatesReplyHandler proxy factory, the last group in the class.
    /// </summary>
    public virtual IProxy MakeDeleteTrustedCertificatesReplyHandlerProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new DeleteTrustedCertificatesReplyHandlerProxy(id, ch, brokers);
    }

    /// <summary>
    /// Wraps an IDeleteTrustedCertificatesReplyHandler implementation, with the same argument order
    /// as every other stub factory.
    /// </summary>
    public virtual IStub MakeDeleteTrustedCertificatesReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
      IDeleteTrustedCertificatesReplyHandler instance)
    {
      return new DeleteTrustedCertificatesReplyHandlerStub(key, id, ch, brokers, instance);
    }

    /// <summary>
    /// Downcasts to DeleteTrustedCertificatesReplyHandlerStub. As with every getter here, a null or
    /// mismatched stub leads to a NullReferenceException.
    /// </summary>
    public virtual IDeleteTrustedCertificatesReplyHandler GetDeleteTrustedCertificatesReplyHandlerInstance(IStub stub) {
      return (stub as DeleteTrustedCertificatesReplyHandlerStub).Instance;
    }

  }

}
