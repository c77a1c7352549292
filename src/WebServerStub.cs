/*
 * Server-side dispatcher for one web server instance. Receive skips the module byte, reads the
 * function id, decodes the application argument and calls EnableApplication or DisableApplication
 * on Instance, returning an empty reply. Remove-ref requests carry the proxy's accumulated count
 * and are passed to the connection handler to decrement this stub's count.
 */
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi {
  /// <summary>
  /// WebServer class description
  /// </summary>
  
  internal class WebServerStub
      : IStub
  {
    public int Id { get; } // http://stackoverflow.com/a/2819468
    public object Key { get; }
    private readonly byte mModuleId;
  
    internal IWebServer Instance { get; }
  
    private readonly ConnectionHandler mConnection;
    private readonly IInterfaceBrokers mBrokers;
  
    private int mReferenceCount = 1;
  
    internal WebServerStub(object key, int id,
        ConnectionHandler ch,
        IInterfaceBrokers brokers,
        IWebServer instance)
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
      // The stub id is not read here, so the reader must already be past it; the module byte is
      // read only to advance.
      ByteMarshaller.Decode(data.Reader, ch);
      int functionId = IntMarshaller.Decode(data.Reader, ch);
      FunctionID function = (FunctionID)functionId;
      switch (function)
      {
      case FunctionID.WEBSERVER__REMOVE_REF:
        {
          int amount =
            IntMarshaller.Decode(data.Reader, ch);
          DecreaseReferenceCountLocked(amount);
          // Here the request is freed after the empty reply is allocated; the other cases free it
          // before calling Instance.
          returnValue = ch.Allocate(0);
          ch.Free(data);
          break;
        }
      case FunctionID.WEBSERVER_ENABLE_APPLICATION:
        {
          WebApplication app =
            WebApplicationMarshaller.Decode(data.Reader, ch);
          // The argument is decoded before the buffer is freed, and the buffer is freed before the
          // call on Instance.
          ch.Free(data);
          Instance.EnableApplication(app);
          int returnSize = 0;
          returnValue = ch.Allocate(returnSize);
          break;
        }
      case FunctionID.WEBSERVER_DISABLE_APPLICATION:
        {
          WebApplication app =
            WebApplicationMarshaller.Decode(data.Reader, ch);
          ch.Free(data);
          Instance.DisableApplication(app);
          int returnSize = 0;
          returnValue = ch.Allocate(returnSize);
          break;
        }
      default:
        // Any other function id is fatal; null is returned if Fatal returns.
        Dus.Fatal("Unsupported method: " + functionId,
                  "DUS",
                  (@"C:\agent01\_work\5\b\Release_Win32\interfaces\" +
                   @"InterMediates\cosi.ifcodegen\generated\cs2\cosi\" +
                   @"csharp2\src\WebServerStub.cs"),
                  101,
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
    /// Returns the count left; for example, 2 - 2 = 0. The assertion catches a count driven below
    /// zero, such as 1 - 3.
    /// </summary>
    public int DecreaseReferenceCount(int amount)
    {
      mReferenceCount -= amount;
      Dus.Assert(mReferenceCount >= 0, "Negative reference count",
          "DUS",
          @"C:\agent01\_work\5\b\Release_Win32\interfaces\InterMediates\cosi.ifcodegen\generated\cs2\cosi\csharp2\src\WebServerStub.cs",
          119,
          "DecreaseReferenceCount");
      return mReferenceCount;
    }
  
    private void DecreaseReferenceCountLocked(int amount)
    {
      // Forwards the amount together with this stub and the IWebServer type.
      mConnection.DecreaseStubReferenceCount(this, amount, typeof(IWebServer));
    }
  
  }

}
