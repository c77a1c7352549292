using System;

using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi {
  /// <summary>
  /// Firewall class description
  /// </summary>
  
  
  internal class FirewallProxy
      : IFirewall, IProxy
  {
    /// <summary>
    /// Id of the remote stub this proxy talks to; it is written first in every request so the far
    /// side can route it.
    /// </summary>
    public int StubId { get; }
    /// <summary>
    /// Set at the start of ReleaseReferences so the finalizer does not send a second remove-ref for
    /// a proxy already released.
    /// </summary>
    private bool mDisposed = false;
    private ConnectionHandler mConnectionHandler;
    /// <summary>
    /// Starts at 1 for the reference this proxy was built for. IncreaseReferenceCount adds one per
    /// further reference, and the whole count is sent back in the remove-ref message.
    /// </summary>
    private int mReferenceCount = 1;
    private readonly IInterfaceBrokers mBrokers;
    /// <summary>
    /// Looked up once from the handler for the "cosi" module and written after the stub id in every
    /// request.
    /// </summary>
    private byte mModuleId;
  


    internal FirewallProxy(int stubId,
      ConnectionHandler connectionHandler,
      IInterfaceBrokers brokers)
    {
      StubId = stubId;
      mConnectionHandler = connectionHandler;
      mBrokers = brokers;
      mModuleId = mConnectionHandler.GetModuleId("cosi");
    }

    /// <summary>
    /// Exceptions are swallowed because one escaping a finalizer would end the process; the release
    /// is skipped when ReleaseReferences already ran.
    /// </summary>
    ~FirewallProxy()
    {
      try
      {
        if (!mDisposed)
        {
          ReleaseReferences();
        }
      }
      catch (Exception)
      {
        // Ignore exceptions in destructor
      }
    }

    /// <summary>
    /// Marks the proxy disposed before anything else, then sends the remove-ref request only while
    /// connected; the proxy is taken out of the handler in both cases.
    /// </summary>
    public void ReleaseReferences()
    {
      mDisposed = true;
      if (mConnectionHandler.IsConnected)
      {
        // 13 bytes is the 9-byte header (stub id, module id, function id) plus the 4-byte
        // reference count.
        ByteStream stream = mConnectionHandler.Allocate(13);

        IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
        ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
        IntMarshaller.Encode(stream.Writer, (int)FunctionID.FIREWALL__REMOVE_REF, mConnectionHandler);
        // Sending the accumulated count lets the stub drop all references in one decrement; for
        // example, 3 after two IncreaseReferenceCount calls.
        IntMarshaller.Encode(stream.Writer, mReferenceCount, mConnectionHandler);

        ByteStream result = mConnectionHandler.Send(stream, true);
        mConnectionHandler.Free(result);
      }

      mConnectionHandler.RemoveProxy(StubId);
    }

    /// <summary>
    /// The lock on the proxy keeps concurrent increments from being lost.
    /// </summary>
    public void IncreaseReferenceCount()
    {
      lock (this)
      {
        mReferenceCount += 1;
      }
    }

 

    public void EnableRule(FirewallRule rule)
    {
      // 9 is the fixed header of stub id, module id byte and function id; adding the rule's
      // encoded size makes the buffer hold the whole request.
      int size = 9;
      size += FirewallRuleMarshaller.SizeOf(rule);
      ByteStream stream = mConnectionHandler.Allocate(size);
  
      IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(stream.Writer, (int)FunctionID.FIREWALL_ENABLE_RULE, mConnectionHandler);
  
      // Arguments follow the header in the order the stub decodes them.
      FirewallRuleMarshaller.Encode(stream.Writer, rule, mConnectionHandler);
  
      ByteStream result = mConnectionHandler.Send(stream, true);
      mConnectionHandler.Free(result);
      // Keeps this proxy reachable until the reply is back, so its finalizer cannot send a
      // remove-ref mid-call.
      GC.KeepAlive(this);
    }
  
  
    public void DisableRule(FirewallRule rule)
    {
      int size = 9;
      size += FirewallRuleMarshaller.SizeOf(rule);
      ByteStream stream = mConnectionHandler.Allocate(size);
  
      IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(stream.Writer, (int)FunctionID.FIREWALL_DISABLE_RULE, mConnectionHandler);
  
      FirewallRuleMarshaller.Encode(stream.Writer, rule, mConnectionHandler);
  
      ByteStream result = mConnectionHandler.Send(stream, true);
      mConnectionHandler.Free(result);
      GC.KeepAlive(this);
    }
  
  
    public bool IsRuleEnabled(FirewallRule rule)
    {
      int size = 9;
      size += FirewallRuleMarshaller.SizeOf(rule);
      ByteStream stream = mConnectionHandler.Allocate(size);
  
      IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(stream.Writer, (int)FunctionID.FIREWALL_IS_RULE_ENABLED, mConnectionHandler);
  
      FirewallRuleMarshaller.Encode(stream.Writer, rule, mConnectionHandler);
  
      ByteStream result = mConnectionHandler.Send(stream, true);
      // A null reply means the connection was lost. Unlike the void calls, this method must decode
      // a value from the reply, so it cannot simply free and return.
      Dus.Assert(result != null,
          "The connection was lost unexpectedly during method call but " +
          "'Firewall.IsRuleEnabled' has a return value or out params!",
          "DUS",
          @"C:\agent01\_work\5\b\Release_Win32\interfaces\InterMediates\cosi.ifcodegen\generated\cs2\cosi\csharp2\src\FirewallProxy.cs",
          131,
          "IsRuleEnabled");
      // The bool is read before the reply buffer is freed.
      bool returnValue = BoolMarshaller.Decode(result.Reader, mConnectionHandler);
      mConnectionHandler.Free(result);
      GC.KeepAlive(this);
  
      return returnValue;
    }
  
  
    public void ModifyRemoteAddress(FirewallRule rule, string remoteAddress)
    {
      int size = 9;
      size += FirewallRuleMarshaller.SizeOf(rule);
      // Size grows by both arguments; they are encoded rule first, then address.
      size += StringMarshaller.SizeOf(remoteAddress);
      ByteStream stream = mConnectionHandler.Allocate(size);
  
      IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(stream.Writer, (int)FunctionID.FIREWALL_MODIFY_REMOTE_ADDRESS, mConnectionHandler);
  
      FirewallRuleMarshaller.Encode(stream.Writer, rule, mConnectionHandler);
      StringMarshaller.Encode(stream.Writer, remoteAddress, mConnectionHandler);
  
      ByteStream result = mConnectionHandler.Send(stream, true);
      mConnectionHandler.Free(result);
      GC.KeepAlive(this);
    }
  
  
    public void ModifyRemotePort(FirewallRule rule, int port)
    {
      int size = 9;
      size += FirewallRuleMarshaller.SizeOf(rule);
      size += IntMarshaller.SizeOf(port);
      ByteStream stream = mConnectionHandler.Allocate(size);
  
      IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(stream.Writer, (int)FunctionID.FIREWALL_MODIFY_REMOTE_PORT, mConnectionHandler);
  
      FirewallRuleMarshaller.Encode(stream.Writer, rule, mConnectionHandler);
      IntMarshaller.Encode(stream.Writer, port, mConnectionHandler);
  
      ByteStream result = mConnectionHandler.Send(stream, true);
      mConnectionHandler.Free(result);
      GC.KeepAlive(this);
    }
  
  
    /// <summary>
    /// Same layout as ModifyRemotePort; only the function id differs, and that id is what tells the
    /// stub which instance method to call.
    /// </summary>
    public void ModifyLocalPort(FirewallRule rule, int port)
    {
      int size = 9;
      size += FirewallRuleMarshaller.SizeOf(rule);
      size += IntMarshaller.SizeOf(port);
      ByteStream stream = mConnectionHandler.Allocate(size);
  
      IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(stream.Writer, (int)FunctionID.FIREWALL_MODIFY_LOCAL_PORT, mConnectionHandler);
  
      FirewallRuleMarshaller.Encode(stream.Writer, rule, mConnectionHandler);
      IntMarshaller.Encode(stream.Writer, port, mConnectionHandler);
  
      ByteStream result = mConnectionHandler.Send(stream, true);
      mConnectionHandler.Free(result);
      GC.KeepAlive(this);
    }
  
  
    /// <summary>
    /// Encodes port then direction and, like IsRuleEnabled, needs a non-null reply to decode its
    /// bool.
    /// </summary>
    public bool IsPortInUse(int port, PortDirection direction)
    {
      int size = 9;
      size += IntMarshaller.SizeOf(port);
      size += PortDirectionMarshaller.SizeOf(direction);
      ByteStream stream = mConnectionHandler.Allocate(size);
  
      IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(stream.Writer, (int)FunctionID.FIREWALL_IS_PORT_IN_USE, mConnectionHandler);
  
      IntMarshaller.Encode(stream.Writer, port, mConnectionHandler);
      PortDirectionMarshaller.Encode(stream.Writer, direction, mConnectionHandler);
  
      ByteStream result = mConnectionHandler.Send(stream, true);
      Dus.Assert(result != null,
          "The connection was lost unexpectedly during method call but " +
          "'Firewall.IsPortInUse' has a return value or out params!",
          "DUS",
          @"C:\agent01\_work\5\b\Release_Win32\interfaces\InterMediates\cosi.ifcodegen\generated\cs2\cosi\csharp2\src\FirewallProxy.cs",
          214,
          "IsPortInUse");
      bool returnValue = BoolMarshaller.Decode(result.Reader, mConnectionHandler);
      mConnectionHandler.Free(result);
      GC.KeepAlive(this);
  
      return returnValue;
    }
  
  }

}
