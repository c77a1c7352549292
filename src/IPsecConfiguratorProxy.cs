namespace Ixvera.IFace.Cosi
{
    using Ixvera.Proglibs.Ipc2;
    using System;
    using System.Collections.Generic;
    /// <summary>
    /// Proxy side of IIPsecConfigurator. Every call writes a 9-byte header (4-byte stub id, 1-byte
    /// module id, 4-byte method id), then its arguments, and sends it over mConnectionHandler. The
    /// method ids 164 to 184 and the argument order must match the stub exactly, or the stub will
    /// decode the wrong call.
    /// </summary>
    internal class IPsecConfiguratorProxy : IIPsecConfigurator, IProxy
    {
    /// <summary>
    /// Set to true when the object is disposed of. Required in order to identify duplicate calls to
    /// <see cref="ReleaseReferences"/> coming from both the explicit release and the finalizer.
    /// </summary>
    private bool mDisposed = false;
    /// <summary>
    /// The interface for the message handler that is used to send the called method to the stub for processing.
    /// </summary>
    private Ixvera.Proglibs.Ipc2.ConnectionHandler mConnectionHandler = null;
    /// <summary>
    /// Command data probably needs this, so we store a copy of what is passed in.
    /// </summary>
    private readonly IInterfaceBrokers mBrokers;
    /// <summary>
    /// The module-id of the module which this interface belongs to.
    /// This is fetched once on each new connection made to this object (see connectionHandler). Previuosly it meant doing
    /// a remote method call for each remote-method invoked on this object.
    /// </summary>
    private byte mModuleId;
    /// <summary>
    /// The unique identifier for the target stub object in the corresponding process.
    /// </summary>
    public int StubId { get; }
    /// <summary>
    /// A count used to track the number of times this proxy has been handed out remotely.
    /// This is used to determine the duration of it's lifetime in the service layer.
    /// </summary>
    private int mReferenceCount = 1;
    /// <summary>
    /// Constructor for the proxy object.
    /// </summary>
    /// <param name="stubId">Identifier for the proxy in the stub process.</param>
    /// <param name="connectionHandler">The connection that the method calls will be sent over.</param>
    /// <param name="brokers">The interface brokers used when marshalling arguments.</param>
    internal IPsecConfiguratorProxy(int stubId, Ixvera.Proglibs.Ipc2.ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
    {
      // The stub id names the remote object in every header, so it is fixed for the proxy's
      // lifetime.
      this.StubId = stubId;
      this.mConnectionHandler = connectionHandler;
      this.mBrokers = brokers;
      // The module id is fetched once here and reused in every header, which saves a remote lookup
      // on each call. The connection handler must already be usable when the constructor runs.
      this.mModuleId =  mConnectionHandler.GetModuleId("cosi");
    }
    /// <summary>
    /// Finalizer.
    /// </summary>
    ~IPsecConfiguratorProxy()
    {
            // Any exception escaping a finalizer would end the process, so every failure in the
            // release is swallowed here.
            try
            {
                // An explicit ReleaseReferences call sets mDisposed, so the finalizer does not
                // release the same references a second time.
                if (!mDisposed)
                {
                    // This is the last chance to return remote references if nobody released the
                    // proxy explicitly.
                    this.ReleaseReferences();
                }
            }
            catch (Exception)
            {
                // Prevent any exceptions from flying out of the scope.
                // I cannont use Dus.ProcessException here because it will deadlock.
            }
    }

    /// <summary>
    /// Used to notify the Stub that this proxy no longer holds any references to the remote stub
    /// and that the remote object will be a candidate for garbage collection, if no other proxies reference it.
    /// </summary>
    public void ReleaseReferences()
    {
      // Setting the mDisposed flag to true ensures that ReleaseReferences() will always run once!
      // The references are only returned when a (validated) tcp/ip connection is present.
      this.mDisposed = true;
      // The release message is only sent over a live connection. When disconnected, only the local
      // proxy entry is removed.
      if (this.mConnectionHandler.IsConnected)
      {
        // 13 bytes is the 9-byte header plus one 4-byte reference count.
        Ixvera.Proglibs.Ipc2.ByteStream stream = this.mConnectionHandler.Allocate(13);  //9 + 1 * 4;
        // The fields must be written in the order the stub reads them: stub id, module id, method
        // id, then the count.
        Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, this.StubId, this.mConnectionHandler);
        Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(stream.Writer, this.mModuleId, this.mConnectionHandler);
        //IInterfaceDynamicProxy::ReleaseReferences is 'hardcoded' to 164
        Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, (int)FunctionID.IPSECCONFIGURATOR__REMOVE_REF, this.mConnectionHandler);
        // The whole count is sent in one message, so every reference handed out through
        // IncreaseReferenceCount is returned at once. For example, after two increments the stub
        // receives 3.
        Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, this.mReferenceCount, this.mConnectionHandler);

        // The reply carries no data and is freed unread. It is only waited for so the release
        // completes before the proxy entry is removed.
        ByteStream retStream = this.mConnectionHandler.Send(stream, true);
        // No argumets, so no return buffer, we Free it immediately.
        // Ignore return value since this is a fire and forget method.
        this.mConnectionHandler.Free(retStream);
      }
      // This runs whether or not the message was sent, so the handler never keeps a proxy that has
      // already been released.
      this.mConnectionHandler.RemoveProxy(StubId);
    }
    /// <summary>
    /// Increase the reference count of remote objects pointed to by this interface.
    /// This method is automatically called whenever the reference to a proxy or a remote stub is doubled
    /// (presently by using the marshallers code generated from the IFaceCodeGenerator).
    /// </summary>
    public void IncreaseReferenceCount()
    {
      // Marshallers may duplicate the proxy from several threads, so the increment is serialised
      // on this instance.
      lock (this)
      {
        ++mReferenceCount;
      }
    }
    // member function impls, defines how the instance act over sockets
    public void Subscribe(String clientName, IIPsecNotifications observer)
    {
      // The 9 bytes cover the header. Each argument's SizeOf is added so that Allocate reserves
      // exactly what the Encode calls write below.
      Int32 size = 9/*9, ok, full command record size*/;
      size += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(clientName);
      size += IPsecNotificationsMarshaller.SizeOf(observer);

      // The allocation size must cover the header plus every argument, in the same order as the
      // Encode calls that follow.
      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 165 is Subscribe. It is followed by the client name, then the observer, in that
      // order.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_SUBSCRIBE, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(buffer.Writer, clientName, mConnectionHandler);
      // The observer is marshalled as a remote reference, so the service can call back into it
      // after this method returns.
      IPsecNotificationsMarshaller.Encode(buffer.Writer, observer, mConnectionHandler, mBrokers);

      // The reply carries nothing and is freed at once, so delivery errors surface only through
      // the connection handler.
      ByteStream replyBuffer = mConnectionHandler.Send(buffer, true);
      // No argumets, so no return buffer, we Free it immediately.
      // Ignore return value since this is a fire and forget method.
      mConnectionHandler.Free(replyBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(observer);
    // This keeps the proxy reachable until Send has returned. Otherwise the finalizer could
    // release the stub references while the call is still in flight.
    GC.KeepAlive(this);
    }

    /// <summary>
    /// This must pass an observer that is marshalled the same way as in Subscribe, so the service
    /// can match the subscription.
    /// </summary>
    public void Unsubscribe(IIPsecNotifications observer)
    {
      Int32 size = 9/*9, ok, full command record size*/;
      size += IPsecNotificationsMarshaller.SizeOf(observer);

      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 166 is Unsubscribe, and the observer reference is its only argument.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_UNSUBSCRIBE, mConnectionHandler);
      IPsecNotificationsMarshaller.Encode(buffer.Writer, observer, mConnectionHandler, mBrokers);

      ByteStream replyBuffer = mConnectionHandler.Send(buffer, true);
      // No argumets, so no return buffer, we Free it immediately.
      // Ignore return value since this is a fire and forget method.
      mConnectionHandler.Free(replyBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(observer);
    GC.KeepAlive(this);
    }

    /// <summary>
    /// This is asynchronous: the result comes back through replyHandler, not through a return
    /// value.
    /// </summary>
    public void AddRule(IPsecRule ruleToAdd, IEditIPsecReplyHandler replyHandler)
    {
      Int32 size = 9/*9, ok, full command record size*/;
      size += IPsecRuleMarshaller.SizeOf(ruleToAdd);
      size += EditIPsecReplyHandlerMarshaller.SizeOf(replyHandler);

      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 167 is AddRule. The rule is written first, then the reply handler.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_ADD_RULE, mConnectionHandler);
      IPsecRuleMarshaller.Encode(buffer.Writer, ruleToAdd, mConnectionHandler, mBrokers);
      EditIPsecReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);

      ByteStream replyBuffer = mConnectionHandler.Send(buffer, true);
      // No argumets, so no return buffer, we Free it immediately.
      // Ignore return value since this is a fire and forget method.
      mConnectionHandler.Free(replyBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(replyHandler);
    GC.KeepAlive(this);
    }

    /// <summary>
    /// This follows the same pattern as AddRule, with method id 168; only the id tells the stub it
    /// is an update.
    /// </summary>
    public void UpdateRule(IPsecRule ruleToUpdate, IEditIPsecReplyHandler replyHandler)
    {
      Int32 size = 9/*9, ok, full command record size*/;
      size += IPsecRuleMarshaller.SizeOf(ruleToUpdate);
      size += EditIPsecReplyHandlerMarshaller.SizeOf(replyHandler);

      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 168 is UpdateRule. The argument order is the rule, then the reply handler.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_UPDATE_RULE, mConnectionHandler);
      IPsecRuleMarshaller.Encode(buffer.Writer, ruleToUpdate, mConnectionHandler, mBrokers);
      EditIPsecReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);

      ByteStream replyBuffer = mConnectionHandler.Send(buffer, true);
      // No argumets, so no return buffer, we Free it immediately.
      // Ignore return value since this is a fire and forget method.
      mConnectionHandler.Free(replyBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(replyHandler);
    GC.KeepAlive(this);
    }

    /// <summary>
    /// The id list is marshalled as a whole. An empty list is still sent, and the stub decides what
    /// that means.
    /// </summary>
    public void DeleteRules(List<Int32> ids, IReplyHandler replyHandler)
    {
      Int32 size = 9/*9, ok, full command record size*/;
      size += IntegerListMarshaller.SizeOf(ids);
      size += ReplyHandlerMarshaller.SizeOf(replyHandler);

      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 169 is DeleteRules. The id list comes first, then the reply handler.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_DELETE_RULES, mConnectionHandler);
      IntegerListMarshaller.Encode(buffer.Writer, ids, mConnectionHandler, mBrokers);
      ReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);

      ByteStream replyBuffer = mConnectionHandler.Send(buffer, true);
      // No argumets, so no return buffer, we Free it immediately.
      // Ignore return value since this is a fire and forget method.
      mConnectionHandler.Free(replyBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(replyHandler);
    GC.KeepAlive(this);
    }

    /// <summary>
    /// The validation result is delivered to replyHandler, not returned from this call.
    /// </summary>
    public void Validate(IPsecRule ruleToTest, IValidateIPsecReplyHandler replyHandler)
    {
      Int32 size = 9/*9, ok, full command record size*/;
      size += IPsecRuleMarshaller.SizeOf(ruleToTest);
      size += ValidateIPsecReplyHandlerMarshaller.SizeOf(replyHandler);

      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 170 is Validate. The rule is written first, then the validation reply handler.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_VALIDATE, mConnectionHandler);
      IPsecRuleMarshaller.Encode(buffer.Writer, ruleToTest, mConnectionHandler, mBrokers);
      ValidateIPsecReplyHandlerMarshaller.Encode(buffer.Writer, replyHandler, mConnectionHandler, mBrokers);

      ByteStream replyBuffer = mConnectionHandler.Send(buffer, true);
      // No argumets, so no return buffer, we Free it immediately.
      // Ignore return value since this is a fire and forget method.
      mConnectionHandler.Free(replyBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(replyHandler);
    GC.KeepAlive(this);
    }

    /// <summary>
    /// This is a one-way setter: no reply data is read, and it returns once Send has completed.
    /// </summary>
    public void SetIPsecEnabled(bool enabled)
    {
      Int32 size = 9/*9, ok, full command record size*/;
      size += Ixvera.Proglibs.Ipc2.BoolMarshaller.SizeOf(enabled);

      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 171 is SetIPsecEnabled, and its only argument is one bool.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_SET_I_PSEC_ENABLED, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.BoolMarshaller.Encode(buffer.Writer, enabled, mConnectionHandler);

      ByteStream replyBuffer = mConnectionHandler.Send(buffer, true);
      // No argumets, so no return buffer, we Free it immediately.
      // Ignore return value since this is a fire and forget method.
      mConnectionHandler.Free(replyBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(this);
    }

    /// <summary>
    /// Getters send only the 9-byte header and read the result from the reply buffer.
    /// </summary>
    public bool GetIPsecEnabled()
    {
      Int32 size = 9/*9, ok, full command record size*/;

      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 172 is GetIPsecEnabled.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_GET_I_PSEC_ENABLED, mConnectionHandler);

      // The true argument makes the call wait for the reply, which the getter needs to read the
      // value.
      ByteStream returnBuffer = mConnectionHandler.Send(buffer, true);
      // A null reply means the connection dropped. There is no value to decode, so this is
      // asserted before Decode touches the buffer.
      Ixvera.Proglibs.Dus.Dus.Assert(returnBuffer != null, "The connection was lost unexpectedly during method call but 'IPsecConfigurator.GetIPsecEnabled' has a return value or out params!");

      // The value must be decoded before Free, because the reader reads from the buffer being
      // released.
      Boolean res = Ixvera.Proglibs.Ipc2.BoolMarshaller.Decode(returnBuffer.Reader, mConnectionHandler);
      mConnectionHandler.Free(returnBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(this);

      return res;
    }

    public void SetHttpsExemptionEnabled(bool enabled)
    {
      Int32 size = 9/*9, ok, full command record size*/;
      size += Ixvera.Proglibs.Ipc2.BoolMarshaller.SizeOf(enabled);

      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 173 is SetHttpsExemptionEnabled.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_SET_HTTPS_EXEMPTION_ENABLED, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.BoolMarshaller.Encode(buffer.Writer, enabled, mConnectionHandler);

      ByteStream replyBuffer = mConnectionHandler.Send(buffer, true);
      // No argumets, so no return buffer, we Free it immediately.
      // Ignore return value since this is a fire and forget method.
      mConnectionHandler.Free(replyBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(this);
    }

    public bool GetHttpsExemptionEnabled()
    {
      Int32 size = 9/*9, ok, full command record size*/;

      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 174 is GetHttpsExemptionEnabled. It asserts and decodes in the same way as
      // GetIPsecEnabled.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_GET_HTTPS_EXEMPTION_ENABLED, mConnectionHandler);

      ByteStream returnBuffer = mConnectionHandler.Send(buffer, true);
      Ixvera.Proglibs.Dus.Dus.Assert(returnBuffer != null, "The connection was lost unexpectedly during method call but 'IPsecConfigurator.GetHttpsExemptionEnabled' has a return value or out params!");

      Boolean res = Ixvera.Proglibs.Ipc2.BoolMarshaller.Decode(returnBuffer.Reader, mConnectionHandler);
      mConnectionHandler.Free(returnBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(this);

      return res;
    }

    public void SetNeighbourDiscoveryExemptionEnabled(bool enabled)
    {
      Int32 size = 9/*9, ok, full command record size*/;
      size += Ixvera.Proglibs.Ipc2.BoolMarshaller.SizeOf(enabled);

      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 175 is SetNeighbourDiscoveryExemptionEnabled.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_SET_NEIGHBOUR_DISCOVERY_EXEMPTION_ENABLED, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.BoolMarshaller.Encode(buffer.Writer, enabled, mConnectionHandler);

      ByteStream replyBuffer = mConnectionHandler.Send(buffer, true);
      // No argumets, so no return buffer, we Free it immediately.
      // Ignore return value since this is a fire and forget method.
      mConnectionHandler.Free(replyBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(this);
    }

    public bool GetNeighbourDiscoveryExemptionEnabled()
    {
      Int32 size = 9/*9, ok, full command record size*/;

      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 176 is GetNeighbourDiscoveryExemptionEnabled.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_GET_NEIGHBOUR_DISCOVERY_EXEMPTION_ENABLED, mConnectionHandler);

      ByteStream returnBuffer = mConnectionHandler.Send(buffer, true);
      Ixvera.Proglibs.Dus.Dus.Assert(returnBuffer != null, "The connection was lost unexpectedly during method call but 'IPsecConfigurator.GetNeighbourDiscoveryExemptionEnabled' has a return value or out params!");

      Boolean res = Ixvera.Proglibs.Ipc2.BoolMarshaller.Decode(returnBuffer.Reader, mConnectionHandler);
      mConnectionHandler.Free(returnBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(this);

      return res;
    }

    public void SetIcmpExemptionEnabled(bool enabled)
    {
      Int32 size = 9/*9, ok, full command record size*/;
      size += Ixvera.Proglibs.Ipc2.BoolMarshaller.SizeOf(enabled);

      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 177 is SetIcmpExemptionEnabled.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_SET_ICMP_EXEMPTION_ENABLED, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.BoolMarshaller.Encode(buffer.Writer, enabled, mConnectionHandler);

      ByteStream replyBuffer = mConnectionHandler.Send(buffer, true);
      // No argumets, so no return buffer, we Free it immediately.
      // Ignore return value since this is a fire and forget method.
      mConnectionHandler.Free(replyBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(this);
    }

    public bool GetIcmpExemptionEnabled()
    {
      Int32 size = 9/*9, ok, full command record size*/;

      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 178 is GetIcmpExemptionEnabled.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_GET_ICMP_EXEMPTION_ENABLED, mConnectionHandler);

      ByteStream returnBuffer = mConnectionHandler.Send(buffer, true);
      Ixvera.Proglibs.Dus.Dus.Assert(returnBuffer != null, "The connection was lost unexpectedly during method call but 'IPsecConfigurator.GetIcmpExemptionEnabled' has a return value or out params!");

      Boolean res = Ixvera.Proglibs.Ipc2.BoolMarshaller.Decode(returnBuffer.Reader, mConnectionHandler);
      mConnectionHandler.Free(returnBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(this);

      return res;
    }

    public void SetDhcpExemptionEnabled(bool enabled)
    {
      Int32 size = 9/*9, ok, full command record size*/;
      size += Ixvera.Proglibs.Ipc2.BoolMarshaller.SizeOf(enabled);

      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 179 is SetDhcpExemptionEnabled.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_SET_DHCP_EXEMPTION_ENABLED, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.BoolMarshaller.Encode(buffer.Writer, enabled, mConnectionHandler);

      ByteStream replyBuffer = mConnectionHandler.Send(buffer, true);
      // No argumets, so no return buffer, we Free it immediately.
      // Ignore return value since this is a fire and forget method.
      mConnectionHandler.Free(replyBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(this);
    }

    public bool GetDhcpExemptionEnabled()
    {
      Int32 size = 9/*9, ok, full command record size*/;

      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 180 is GetDhcpExemptionEnabled.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_GET_DHCP_EXEMPTION_ENABLED, mConnectionHandler);

      ByteStream returnBuffer = mConnectionHandler.Send(buffer, true);
      Ixvera.Proglibs.Dus.Dus.Assert(returnBuffer != null, "The connection was lost unexpectedly during method call but 'IPsecConfigurator.GetDhcpExemptionEnabled' has a return value or out params!");

      Boolean res = Ixvera.Proglibs.Ipc2.BoolMarshaller.Decode(returnBuffer.Reader, mConnectionHandler);
      mConnectionHandler.Free(returnBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(this);

      return res;
    }

    public void SetCipherCategory(IPsecCipherCategory category)
    {
      Int32 size = 9/*9, ok, full command record size*/;
      // The size of the category encoding comes from its marshaller, so the header plus enum size
      // must match what Encode writes.
      size += IPsecCipherCategoryMarshaller.SizeOf(category);

      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 181 is SetCipherCategory. Enum marshallers take no brokers, because no remote
      // references are involved.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_SET_CIPHER_CATEGORY, mConnectionHandler);
      IPsecCipherCategoryMarshaller.Encode(buffer.Writer, category, mConnectionHandler);

      ByteStream replyBuffer = mConnectionHandler.Send(buffer, true);
      // No argumets, so no return buffer, we Free it immediately.
      // Ignore return value since this is a fire and forget method.
      mConnectionHandler.Free(replyBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(this);
    }

    public IPsecCipherCategory GetCipherCategory()
    {
      Int32 size = 9/*9, ok, full command record size*/;

      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 182 is GetCipherCategory.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_GET_CIPHER_CATEGORY, mConnectionHandler);

      ByteStream returnBuffer = mConnectionHandler.Send(buffer, true);
      Ixvera.Proglibs.Dus.Dus.Assert(returnBuffer != null, "The connection was lost unexpectedly during method call but 'IPsecConfigurator.GetCipherCategory' has a return value or out params!");

      // Decode must read with the same marshaller that the stub used to encode the enum.
      IPsecCipherCategory res = IPsecCipherCategoryMarshaller.Decode(returnBuffer.Reader, mConnectionHandler);
      mConnectionHandler.Free(returnBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(this);

      return res;
    }

    public void SetNatTraversal(IPsecNatTraversal mode)
    {
      Int32 size = 9/*9, ok, full command record size*/;
      size += IPsecNatTraversalMarshaller.SizeOf(mode);

      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 183 is SetNatTraversal.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_SET_NAT_TRAVERSAL, mConnectionHandler);
      IPsecNatTraversalMarshaller.Encode(buffer.Writer, mode, mConnectionHandler);

      ByteStream replyBuffer = mConnectionHandler.Send(buffer, true);
      // No argumets, so no return buffer, we Free it immediately.
      // Ignore return value since this is a fire and forget method.
      mConnectionHandler.Free(replyBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(this);
    }

    public IPsecNatTraversal GetNatTraversal()
    {
      Int32 size = 9/*9, ok, full command record size*/;

      Ixvera.Proglibs.Ipc2.ByteStream buffer = mConnectionHandler.Allocate(size);
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
      Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
      // Method id 184 is GetNatTraversal, and it is the highest id this proxy sends.
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(buffer.Writer, (int)FunctionID.IPSECCONFIGURATOR_GET_NAT_TRAVERSAL, mConnectionHandler);

      ByteStream returnBuffer = mConnectionHandler.Send(buffer, true);
      Ixvera.Proglibs.Dus.Dus.Assert(returnBuffer != null, "The connection was lost unexpectedly during method call but 'IPsecConfigurator.GetNatTraversal' has a return value or out params!");

      // The mode is decoded before the reply buffer is freed.
      IPsecNatTraversal res = IPsecNatTraversalMarshaller.Decode(returnBuffer.Reader, mConnectionHandler);
      mConnectionHandler.Free(returnBuffer);

    // Make sure the life time of the method arguments is at least as long as the call.
    GC.KeepAlive(this);

      return res;
    }
  }
}
