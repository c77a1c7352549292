/*
 * Server-side dispatcher for one firewall instance. Receive reads the module byte and function id
 * from an incoming request, then decodes the arguments for that function. It calls the matching
 * method on Instance and returns a reply stream, which is empty for void methods and holds a bool
 * otherwise. Remove-ref requests lower the stub's reference count through the connection handler.
 */
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi {
  /// <summary>
  /// Firewall class description
  /// </summary>
  
  internal class FirewallStub
      : IStub
  {
    /// <summary>
    /// Id that the proxy writes at the start of each request to address this stub.
    /// </summary>
    public int Id { get; } // http://stackoverflow.com/a/2819468
    /// <summary>
    /// Object this stub was created for; the marshallers pass the local instance as the key when
    /// they ask the handler for a stub.
    /// </summary>
    public object Key { get; }
    private readonly byte mModuleId;
  
    internal IFirewall Instance { get; }
  
    private readonly ConnectionHandler mConnection;
    private readonly IInterfaceBrokers mBrokers;
  
    /// <summary>
    /// Starts at 1; remove-ref requests subtract the count the proxy accumulated.
    /// </summary>
    private int mReferenceCount = 1;
  
    internal FirewallStub(object key, int id,
        ConnectionHandler ch,
        IInterfaceBrokers brokers,
        IFirewall instance)
    {
      mModuleId = ch.GetModuleId("cosi");
      Key = key;
      Id = id;
      mConnection = ch;
  
      mBrokers = brokers;
      Instance = instance;
    }
  
  
    /// <summary>
    /// Returns true for every method id.
    /// </summary>
    public bool LogCall(int methodId)
    {
      return true;
    }
    
    public ByteStream Receive(ByteStream data, ConnectionHandler ch)
    {
      ByteStream returnValue = null;
      // The stub id the proxy wrote first is not read here, so data must arrive positioned past
      // it. The module byte is read only to advance the reader.
      ByteMarshaller.Decode(data.Reader, ch);
      int functionId = IntMarshaller.Decode(data.Reader, ch);
      FunctionID function = (FunctionID)functionId;
      switch (function)
      {
      case FunctionID.FIREWALL__REMOVE_REF:
        {
          int amount =
            IntMarshaller.Decode(data.Reader, ch);
          // amount is the proxy's accumulated reference count. The decrement goes through the
          // connection handler rather than straight to DecreaseReferenceCount.
          DecreaseReferenceCountLocked(amount);
          // An empty reply is still returned, since every handled case hands a reply stream back
          // to the caller.
          returnValue = ch.Allocate(0);
          ch.Free(data);
          break;
        }
      case FunctionID.FIREWALL_ENABLE_RULE:
        {
          FirewallRule rule =
            FirewallRuleMarshaller.Decode(data.Reader, ch);
          // Arguments are fully decoded before the request buffer is freed. The buffer is freed
          // before the call on Instance, so it is not held for the call's duration.
          ch.Free(data);
          Instance.EnableRule(rule);
          int returnSize = 0;
          returnValue = ch.Allocate(returnSize);
          break;
        }
      case FunctionID.FIREWALL_DISABLE_RULE:
        {
          FirewallRule rule =
            FirewallRuleMarshaller.Decode(data.Reader, ch);
          ch.Free(data);
          Instance.DisableRule(rule);
          int returnSize = 0;
          returnValue = ch.Allocate(returnSize);
          break;
        }
      case FunctionID.FIREWALL_IS_RULE_ENABLED:
        {
          FirewallRule rule =
            FirewallRuleMarshaller.Decode(data.Reader, ch);
          ch.Free(data);
          bool result = Instance.IsRuleEnabled(rule);
          int returnSize = 0;
          // The reply holds only the encoded bool, which the proxy decodes after checking that the
          // reply is not null.
          returnSize += BoolMarshaller.SizeOf(result);
          returnValue = ch.Allocate(returnSize);
          BoolMarshaller.Encode(returnValue.Writer, result, ch);
          break;
        }
      case FunctionID.FIREWALL_MODIFY_REMOTE_ADDRESS:
        {
          FirewallRule rule =
            FirewallRuleMarshaller.Decode(data.Reader, ch);
          string remoteAddress =
            StringMarshaller.Decode(data.Reader, ch);
          ch.Free(data);
          Instance.ModifyRemoteAddress(rule, remoteAddress);
          int returnSize = 0;
          returnValue = ch.Allocate(returnSize);
          break;
        }
      case FunctionID.FIREWALL_MODIFY_REMOTE_PORT:
        {
          FirewallRule rule =
            FirewallRuleMarshaller.Decode(data.Reader, ch);
          int port =
            IntMarshaller.Decode(data.Reader, ch);
          ch.Free(data);
          Instance.ModifyRemotePort(rule, port);
          int returnSize = 0;
          returnValue = ch.Allocate(returnSize);
          break;
        }
      case FunctionID.FIREWALL_MODIFY_LOCAL_PORT:
        {
          FirewallRule rule =
            FirewallRuleMarshaller.Decode(data.Reader, ch);
          int port =
            IntMarshaller.Decode(data.Reader, ch);
          ch.Free(data);
          Instance.ModifyLocalPort(rule, port);
          int returnSize = 0;
          returnValue = ch.Allocate(returnSize);
          break;
        }
      case FunctionID.FIREWALL_IS_PORT_IN_USE:
        {
          int port =
            IntMarshaller.Decode(data.Reader, ch);
          PortDirection direction =
            PortDirectionMarshaller.Decode(data.Reader, ch);
          ch.Free(data);
          bool result = Instance.IsPortInUse(port, direction);
          int returnSize = 0;
          returnSize += BoolMarshaller.SizeOf(result);
          returnValue = ch.Allocate(returnSize);
          BoolMarshaller.Encode(returnValue.Writer, result, ch);
          break;
        }
      default:
        // An unknown function id is fatal; returnValue stays null if Fatal returns.
        Dus.Fatal("Unsupported method: " + functionId,
                  "DUS",
                  (@"C:\agent01\_work\5\b\Release_Win32\interfaces\" +
                   @"InterMediates\cosi.ifcodegen\generated\cs2\cosi\" +
                   @"csharp2\src\FirewallStub.cs"),
                  193,
                  "Receive");
        break;
      }
      
      return returnValue;
    }
  
    public void IncreaseReferenceCount()
    {
      ++mReferenceCount;
    }
  
    /// <summary>
    /// Subtracts and returns the remaining count; for example, 3 - 3 gives 0. The assertion fires
    /// when more is removed than was held, such as 1 - 2 = -1.
    /// </summary>
    public int DecreaseReferenceCount(int amount)
    {
      mReferenceCount -= amount;
      Dus.Assert(mReferenceCount >= 0, "Negative reference count",
          "DUS",
          @"C:\agent01\_work\5\b\Release_Win32\interfaces\InterMediates\cosi.ifcodegen\generated\cs2\cosi\csharp2\src\FirewallStub.cs",
          211,
          "DecreaseReferenceCount");
      return mReferenceCount;
    }
  
    private void DecreaseReferenceCountLocked(int amount)
    {
      // Passes this stub and the IFirewall type along with the amount.
      mConnection.DecreaseStubReferenceCount(this, amount, typeof(IFirewall));
    }
  
  }

}
