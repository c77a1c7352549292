/*
 * Forwards IServerSession calls from a client-side proxy to a server-side stub over the IPC
 * connection held by a ConnectionHandler. Each call builds a request and sends it through the
 * handler. The request starts with the stub id, then the module id looked up once for "cosi", then
 * a FunctionID code, then any encoded arguments. The call then decodes the reply with the matching
 * marshaller and frees the reply buffer. Interface-typed results and observers pass through the
 * shared brokers. A reference count, raised by IncreaseReferenceCount, goes to the server in one
 * remove-ref message when ReleaseReferences runs, either explicitly or from the finalizer, and
 * then the proxy is removed from the handler.
 */
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;
using System;

namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Implements IProxy so the connection handler can track this object by StubId. Each instance
  /// starts with one reference already counted, and every method routes through the single
  /// connection handler given at construction.
  /// </summary>
  internal class ServerSessionProxy : IServerSession, IProxy
  {
    /// <summary>
    /// Identifies the server-side object this proxy talks to. It is the first field of every
    /// request and the key passed to RemoveProxy on release.
    /// </summary>
    public int StubId { get; }
    /// <summary>
    /// Starts at 1 for the reference held by the creator. It is only ever increased here, and the
    /// whole total is sent to the server at release. Example: two IncreaseReferenceCount calls make
    /// it 3, and 3 is what ReleaseReferences encodes.
    /// </summary>
    private int mReferenceCount = 1;
    /// <summary>
    /// Becomes true as soon as ReleaseReferences starts, which lets the finalizer skip a second
    /// release after an explicit one.
    /// </summary>
    private Boolean mDisposed;
    /// <summary>
    /// Carries every request, reply and buffer allocation. It is not reassigned anywhere in this
    /// class after the constructor.
    /// </summary>
    private ConnectionHandler mConnectionHandler;
    /// <summary>
    /// Passed to the Decode calls that return interface objects and to the observer Encode calls.
    /// The string and bool marshallers are called without it.
    /// </summary>
    private readonly IInterfaceBrokers mBrokers;
    /// <summary>
    /// Cached once by the constructor. It is written as the second field of every request, right
    /// after StubId.
    /// </summary>
    private Byte mModuleId;

    /// <summary>
    /// connectionHandler must be non-null, because GetModuleId is called on it before the
    /// constructor returns.
    /// </summary>
    internal ServerSessionProxy(Int32 stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
    {
      StubId = stubId;
      mConnectionHandler = connectionHandler;
      mBrokers = brokers;
      // Looked up here a single time, so later requests reuse the cached byte instead of asking
      // the handler on each call.
      mModuleId = mConnectionHandler.GetModuleId("cosi");
    }

    /// <summary>
    /// Runs on the finalizer thread if the proxy becomes unreachable without an explicit release.
    /// It still gives the counted references back through ReleaseReferences.
    /// </summary>
    ~ServerSessionProxy()
    {
      // Any exception is swallowed, for example from a send on a broken connection, because an
      // exception escaping a finalizer would terminate the process.
      try
      {
        if (!mDisposed)
          ReleaseReferences();
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Returns every reference this proxy has counted in one message, then unregisters the proxy
    /// from the handler. The local removal happens whether or not the connection is still up.
    /// </summary>
    public void ReleaseReferences()
    {
      // Set before anything is sent, so a later finalizer run does not repeat the release even if
      // the send below throws.
      mDisposed = true;
      // When the connection is down no message is sent and only the local removal below takes
      // place.
      if (mConnectionHandler.IsConnected)
      {
        // Allocates 13 bytes: the 9-byte header (four-byte stub id, one-byte module id, four-byte
        // function id) plus four bytes for the reference count.
        var sendToServer = mConnectionHandler.Allocate(13);
        IntMarshaller.Encode(sendToServer.Writer, StubId, mConnectionHandler);
        ByteMarshaller.Encode(sendToServer.Writer, mModuleId, mConnectionHandler);
        IntMarshaller.Encode(sendToServer.Writer, (int)FunctionID.SERVERSESSION__REMOVE_REF, mConnectionHandler);
        // Sends the accumulated count in one go rather than one message per reference. With the
        // initial 1 and two increments, the server receives 3.
        IntMarshaller.Encode(sendToServer.Writer, mReferenceCount, mConnectionHandler);
        // Send returns the reply before the proxy is removed below. Nothing in the reply is read;
        // it is only handed back to Free.
        var __receivedReply = mConnectionHandler.Send(sendToServer, true);
        mConnectionHandler.Free(__receivedReply);
      }
      // Runs on both the connected and the disconnected path, so the handler stops tracking this
      // StubId either way.
      mConnectionHandler.RemoveProxy(StubId);
    }

    /// <summary>
    /// Counts one more reference to the same stub. The total is not sent now; ReleaseReferences
    /// reports it in a single message.
    /// </summary>
    public void IncreaseReferenceCount()
    {
      // Locks on the proxy instance so that increments from several threads are not lost between
      // the read and the write of the counter.
      lock (this)
      {
        mReferenceCount++;
      }
    }

    /// <summary>
    /// Asks the stub for its smart cards server object and decodes the result into an
    /// ISmartCardsServer. The following getters follow the same steps: header-only request,
    /// asserted reply, decode, free, keep-alive.
    /// </summary>
    public ISmartCardsServer GetSmartCardsServer()
    {
      // A request without arguments is header only: a four-byte stub id, a one-byte module id and
      // a four-byte function id make 9 bytes.
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      // Fields are written in the same order as in every other request here: stub id, module id,
      // then function id.
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_SMART_CARDS_SERVER, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      // Send yields null when the connection was lost during the call. Because this method must
      // return a value, that case is asserted instead of being decoded.
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetSmartCardsServer' has a return value or out params!");
      // Decoding reads from the reply buffer, so it has to finish before the buffer is released on
      // the next line. The handler and brokers go to the marshaller to build the returned
      // interface object.
      ISmartCardsServer valueReturned_ = SmartCardsServerMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      // Keeps this proxy reachable until the reply has been handled, so the finalizer cannot run
      // ReleaseReferences and remove the stub while the call is still in flight.
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Same request shape as GetSmartCardsServer with its own FunctionID. The reply decodes into an
    /// IWindowsActivationControl through the brokers.
    /// </summary>
    public IWindowsActivationControl GetWindowsActivationControl()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_WINDOWS_ACTIVATION_CONTROL, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetWindowsActivationControl' has a return value or out params!");
      IWindowsActivationControl valueReturned_ = WindowsActivationControlMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Header-only request whose reply WindowsActivationControl's sibling marshaller,
    /// ControllerHardwareInformationMarshaller, decodes with the brokers.
    /// </summary>
    public IControllerHardwareInformation GetControllerHardwareInformation()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_CONTROLLER_HARDWARE_INFORMATION, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetControllerHardwareInformation' has a return value or out params!");
      IControllerHardwareInformation valueReturned_ = ControllerHardwareInformationMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Header-only request. Its reply is decoded by DateTimeSettingsMarshaller with the handler and
    /// the brokers, then the buffer is freed.
    /// </summary>
    public IDateTimeSettings GetDateTimeSettings()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_DATE_TIME_SETTINGS, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetDateTimeSettings' has a return value or out params!");
      IDateTimeSettings valueReturned_ = DateTimeSettingsMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Header-only request returning an IFilesharingManagement. It asserts on a lost connection
    /// like the other getters.
    /// </summary>
    public IFilesharingManagement GetFilesharingManagement()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_FILESHARING_MANAGEMENT, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetFilesharingManagement' has a return value or out params!");
      IFilesharingManagement valueReturned_ = FilesharingManagementMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Adds one argument to the header: the NetworkUsage value is encoded after the function id,
    /// and the reply is a plain string.
    /// </summary>
    public String GetMasterDeviceIpaddress(NetworkUsage usage)
    {
      Int32 __sizeOfRequest = 9;
      // The buffer is sized as header plus argument. The size NetworkUsageMarshaller.SizeOf
      // reports must match what its Encode writes below, or the allocation would not fit the
      // request.
      __sizeOfRequest += NetworkUsageMarshaller.SizeOf(usage);
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_MASTER_DEVICE_IPADDRESS, mConnectionHandler);
      // The argument comes after the three header fields, so the fixed header layout stays the
      // same for every function.
      NetworkUsageMarshaller.Encode(__sendToServer.Writer, usage, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetMasterDeviceIpaddress' has a return value or out params!");
      // A string result needs no brokers, so only the handler is passed to the decoder.
      String valueReturned_ = StringMarshaller.Decode(__receivedReply.Reader, mConnectionHandler);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Same request layout as GetMasterDeviceIpaddress. The reply is decoded by
    /// IpSettingsMarshaller, which, unlike the string decoder, also receives the brokers.
    /// </summary>
    public IpSettings GetAdapterIpV4Settings(NetworkUsage usage)
    {
      Int32 __sizeOfRequest = 9;
      __sizeOfRequest += NetworkUsageMarshaller.SizeOf(usage);
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_ADAPTER_IP_V4_SETTINGS, mConnectionHandler);
      NetworkUsageMarshaller.Encode(__sendToServer.Writer, usage, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetAdapterIpV4Settings' has a return value or out params!");
      IpSettings valueReturned_ = IpSettingsMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Sends the NetworkUsage argument after the header and decodes the reply as a plain string
    /// without brokers.
    /// </summary>
    public String GetMacAddress(NetworkUsage usage)
    {
      Int32 __sizeOfRequest = 9;
      __sizeOfRequest += NetworkUsageMarshaller.SizeOf(usage);
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_MAC_ADDRESS, mConnectionHandler);
      NetworkUsageMarshaller.Encode(__sendToServer.Writer, usage, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetMacAddress' has a return value or out params!");
      String valueReturned_ = StringMarshaller.Decode(__receivedReply.Reader, mConnectionHandler);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Sends the NetworkUsage argument after the header. The reply decodes as a single Boolean
    /// through BoolMarshaller, which needs no brokers.
    /// </summary>
    public Boolean IsLinkstatusUp(NetworkUsage usage)
    {
      Int32 __sizeOfRequest = 9;
      __sizeOfRequest += NetworkUsageMarshaller.SizeOf(usage);
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_IS_LINKSTATUS_UP, mConnectionHandler);
      NetworkUsageMarshaller.Encode(__sendToServer.Writer, usage, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.IsLinkstatusUp' has a return value or out params!");
      Boolean valueReturned_ = BoolMarshaller.Decode(__receivedReply.Reader, mConnectionHandler);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Header-only request; NetworkSettingsMarshaller decodes the reply with the brokers into an
    /// INetworkSettings.
    /// </summary>
    public INetworkSettings GetNetworkSettings()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_NETWORK_SETTINGS, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetNetworkSettings' has a return value or out params!");
      INetworkSettings valueReturned_ = NetworkSettingsMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Header-only request; the reply becomes an IPrivateNetworkSettings through its marshaller and
    /// the brokers.
    /// </summary>
    public IPrivateNetworkSettings GetPrivateNetworkSettings()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_PRIVATE_NETWORK_SETTINGS, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetPrivateNetworkSettings' has a return value or out params!");
      IPrivateNetworkSettings valueReturned_ = PrivateNetworkSettingsMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Header-only request returning an IPortControl. The reply is freed only after decoding.
    /// </summary>
    public IPortControl GetPortControl()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_PORT_CONTROL, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetPortControl' has a return value or out params!");
      IPortControl valueReturned_ = PortControlMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Header-only request; ResourceInformationMarshaller decodes the reply with the handler and
    /// brokers.
    /// </summary>
    public IResourceInformation GetResourceInformation()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_RESOURCE_INFORMATION, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetResourceInformation' has a return value or out params!");
      IResourceInformation valueReturned_ = ResourceInformationMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Header-only request returning an IUsbControl decoded through the brokers.
    /// </summary>
    public IUsbControl GetUsbControl()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_USB_CONTROL, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetUsbControl' has a return value or out params!");
      IUsbControl valueReturned_ = UsbControlMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Header-only request returning an IServiceControl, with the same null-reply assert as the
    /// other getters.
    /// </summary>
    public IServiceControl GetServiceControl()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_SERVICE_CONTROL, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetServiceControl' has a return value or out params!");
      IServiceControl valueReturned_ = ServiceControlMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Hands a local observer to the stub. The observer is encoded with the brokers after the
    /// header, and nothing is returned.
    /// </summary>
    public void RegisterResourceObserver(IResourceNotifications observer)
    {
      Int32 __sizeOfRequest = 9;
      // The observer's encoded size is added to the 9 header bytes so that the allocation matches
      // what Encode writes.
      __sizeOfRequest += ResourceNotificationsMarshaller.SizeOf(observer);
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_REGISTER_RESOURCE_OBSERVER, mConnectionHandler);
      ResourceNotificationsMarshaller.Encode(__sendToServer.Writer, observer, mConnectionHandler, mBrokers);
      // No value is returned, so the reply is not asserted and goes straight to Free.
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      mConnectionHandler.Free(__receivedReply);
      // Keeps the observer reachable until the send has completed, so it cannot be collected while
      // it is still being encoded and transmitted.
      GC.KeepAlive(observer);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Same steps as RegisterResourceObserver for a USB drive observer, encoded by
    /// UsbDriveNotificationsMarshaller with the brokers.
    /// </summary>
    public void RegisterUsbDriveObserver(IUsbDriveNotifications observer)
    {
      Int32 __sizeOfRequest = 9;
      __sizeOfRequest += UsbDriveNotificationsMarshaller.SizeOf(observer);
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_REGISTER_USB_DRIVE_OBSERVER, mConnectionHandler);
      UsbDriveNotificationsMarshaller.Encode(__sendToServer.Writer, observer, mConnectionHandler, mBrokers);
      // The reply carries no result and is freed without being checked for null.
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      mConnectionHandler.Free(__receivedReply);
      // Keeps the USB drive observer alive through the send, as in RegisterResourceObserver.
      GC.KeepAlive(observer);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Header-only request whose reply is one Boolean decoded by BoolMarshaller without brokers.
    /// </summary>
    public Boolean IsEngineCommandInterfaceUp()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_IS_ENGINE_COMMAND_INTERFACE_UP, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.IsEngineCommandInterfaceUp' has a return value or out params!");
      Boolean valueReturned_ = BoolMarshaller.Decode(__receivedReply.Reader, mConnectionHandler);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Header-only request with no result. Unlike ReleaseReferences, it neither changes the
    /// reference count nor removes the proxy from the handler.
    /// </summary>
    public void UnregisterClient()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_UNREGISTER_CLIENT, mConnectionHandler);
      // Because nothing is returned, the reply is freed without the null-reply assert that the
      // getters use.
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Header-only request; FirewallMarshaller decodes the reply with the brokers into an
    /// IFirewall.
    /// </summary>
    public IFirewall GetFirewallControl()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_FIREWALL_CONTROL, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetFirewallControl' has a return value or out params!");
      IFirewall valueReturned_ = FirewallMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Header-only request returning an IWebServer decoded through the brokers.
    /// </summary>
    public IWebServer GetWebServerControl()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_WEB_SERVER_CONTROL, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetWebServerControl' has a return value or out params!");
      IWebServer valueReturned_ = WebServerMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Header-only request returning an IIPsecConfigurator. The function id constant is used
    /// exactly as named.
    /// </summary>
    public IIPsecConfigurator GetIPsecConfigurator()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_I_PSEC_CONFIGURATOR, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetIPsecConfigurator' has a return value or out params!");
      IIPsecConfigurator valueReturned_ = IPsecConfiguratorMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Header-only request; the reply becomes an INamespaceReservationConfigurator through its
    /// marshaller and the brokers.
    /// </summary>
    public INamespaceReservationConfigurator GetNamespaceReservationConfigurator()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_NAMESPACE_RESERVATION_CONFIGURATOR, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetNamespaceReservationConfigurator' has a return value or out params!");
      INamespaceReservationConfigurator valueReturned_ = NamespaceReservationConfiguratorMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Header-only request returning an INtp, decoded by NtpMarshaller with the brokers.
    /// </summary>
    public INtp GetNtpControl()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_NTP_CONTROL, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetNtpControl' has a return value or out params!");
      INtp valueReturned_ = NtpMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Header-only request returning an IIntegrityCheck decoded through the brokers.
    /// </summary>
    public IIntegrityCheck GetIntegrityCheckControl()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_INTEGRITY_CHECK_CONTROL, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetIntegrityCheckControl' has a return value or out params!");
      IIntegrityCheck valueReturned_ = IntegrityCheckMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Header-only request; SecureChannelConfiguratorMarshaller decodes the reply with the handler
    /// and brokers.
    /// </summary>
    public ISecureChannelConfigurator GetSecureChannelConfigurator()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_SECURE_CHANNEL_CONFIGURATOR, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetSecureChannelConfigurator' has a return value or out params!");
      ISecureChannelConfigurator valueReturned_ = SecureChannelConfiguratorMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Header-only request returning an ICertificateConfigurator, with the same assert, decode,
    /// free and keep-alive order as the other getters.
    /// </summary>
    public ICertificateConfigurator GetCertificateConfigurator()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_CERTIFICATE_CONFIGURATOR, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetCertificateConfigurator' has a return value or out params!");
      ICertificateConfigurator valueReturned_ = CertificateConfiguratorMarshaller.Decode(__receivedReply.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Header-only request whose reply is one Boolean, decoded without brokers.
    /// </summary>
    public Boolean IsLoginRequiredToViewSettings()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_IS_LOGIN_REQUIRED_TO_VIEW_SETTINGS, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.IsLoginRequiredToViewSettings' has a return value or out params!");
      Boolean valueReturned_ = BoolMarshaller.Decode(__receivedReply.Reader, mConnectionHandler);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }

    /// <summary>
    /// Header-only request; the reply is read as a single Boolean by BoolMarshaller, and the buffer
    /// is freed after decoding.
    /// </summary>
    public Boolean GetCodemeterServerEnabled()
    {
      Int32 __sizeOfRequest = 9;
      var __sendToServer = mConnectionHandler.Allocate(__sizeOfRequest);
      IntMarshaller.Encode(__sendToServer.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__sendToServer.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__sendToServer.Writer, (int)FunctionID.SERVERSESSION_GET_CODEMETER_SERVER_ENABLED, mConnectionHandler);
      var __receivedReply = mConnectionHandler.Send(__sendToServer, true);
      Dus.Assert(__receivedReply != null, "The connection was lost unexpectedly during method call but 'ServerSession.GetCodemeterServerEnabled' has a return value or out params!");
      Boolean valueReturned_ = BoolMarshaller.Decode(__receivedReply.Reader, mConnectionHandler);
      mConnectionHandler.Free(__receivedReply);
      GC.KeepAlive(this);
      return valueReturned_;
    }
  }
}
