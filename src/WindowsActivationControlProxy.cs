/*
 * Stands in for an activation control object on the other side of the connection. Each method
 * packs a request, sends it through the connection handler and waits for the reply, which is
 * decoded when the method returns something. Every request starts with a 9-byte header: stub id (4
 * bytes), module byte (1) and function id (4). Encoded arguments follow the header.
 * ReleaseReferences runs either explicitly or from the finalizer. It sends the accumulated
 * reference count to the stub in a remove-reference message and then unregisters the proxy.
 */
using System;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
  internal class WindowsActivationControlProxy: IWindowsActivationControl, IProxy
  {
    public int StubId { get; private set; }
    internal WindowsActivationControlProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
    {
      StubId = stubId;
      mConnectionHandler = connectionHandler;
      mBrokers = brokers;
      // The module byte is looked up once here and is sent in the header of every request.
      mModuleId = mConnectionHandler.GetModuleId("cosi");
    }
    
    /// <summary>
    /// Releases the remote reference if the proxy is collected before ReleaseReferences has been
    /// called. Any exception is swallowed, because an exception escaping a finalizer would end the
    /// process.
    /// </summary>
    ~WindowsActivationControlProxy()
    {
      try { 
        if(!mDisposed)
        {
          ReleaseReferences();
        }
      }
      catch (Exception ) { }
    }

    public void ReleaseReferences()
    {
      // This is set first, so the finalizer skips a second release after an explicit call.
      mDisposed = true;
      if(mConnectionHandler.IsConnected)
      {
        // The message is 13 bytes: the 9 header bytes plus 4 for the reference count.
        ByteStream toSend = mConnectionHandler.Allocate(9 + 4);
        IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
        ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
        IntMarshaller.Encode(toSend.Writer, (Int32)(FunctionID.WINDOWSACTIVATIONCONTROL__REMOVE_REF), mConnectionHandler);
        // The whole accumulated count is sent at once. After two IncreaseReferenceCount calls it
        // is 3, and the stub is told to subtract 3.
        IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);
        // send code that removes reference
        ByteStream result = mConnectionHandler.Send(toSend, true);
        mConnectionHandler.Free(result);
      }
      mConnectionHandler.RemoveProxy(StubId);
    }

    public void IncreaseReferenceCount()
    {
      // The lock is needed because ReleaseReferences reads this count, and it may run on the
      // finalizer thread.
      lock(this)
      {
       mReferenceCount++;
      }
    }
  
    public bool GetIsWindowsActivated()
    {
      Int32 funcLength = 9;
      ByteStream toSend = mConnectionHandler.Allocate(funcLength);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (Int32)(FunctionID.WINDOWSACTIVATIONCONTROL_GET_IS_WINDOWS_ACTIVATED), mConnectionHandler);

      ByteStream result = mConnectionHandler.Send(toSend, true);
      // Send yields null when the connection drops. Methods with a result assert on that, while
      // the void methods below just free whatever comes back.
      Dus.Assert(result!=null, "The connection was lost unexpectedly during method call but 'WindowsActivationControl.GetIsWindowsActivated' has a return value or out params!", "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\WindowsActivationControlProxy.cs", 93);
      bool returnValue = BoolMarshaller.Decode(result.Reader, mConnectionHandler);
      mConnectionHandler.Free(result);
      // Keeps the proxy reachable until the reply has been read, so the finalizer cannot release
      // the remote reference while the call is still in flight.
      GC.KeepAlive(this);
      return returnValue;
    }

    public void NetworkActivationRequest(IWindowsActivationReplyHandler resultHandler)
    {
      Int32 funcLength = 9;
      // The handler travels as a 4-byte id, so the request is 9 + 4 = 13 bytes.
      funcLength += WindowsActivationReplyHandlerMarshaller.SizeOf(resultHandler);
      ByteStream toSend = mConnectionHandler.Allocate(funcLength);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (Int32)(FunctionID.WINDOWSACTIVATIONCONTROL_NETWORK_ACTIVATION_REQUEST), mConnectionHandler);
      // Writes the handler as an id. On the client, this also creates or reuses a stub for it, so
      // the other side can call back into it.
      WindowsActivationReplyHandlerMarshaller.Encode(toSend.Writer, resultHandler, mConnectionHandler, mBrokers);

      ByteStream result = mConnectionHandler.Send(toSend, true);
      mConnectionHandler.Free(result);
      GC.KeepAlive(resultHandler);
      GC.KeepAlive(this);
    }

    public string GetWindowsInstallationId()
    {
      Int32 funcLength = 9;
      ByteStream toSend = mConnectionHandler.Allocate(funcLength);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (Int32)(FunctionID.WINDOWSACTIVATIONCONTROL_GET_WINDOWS_INSTALLATION_ID), mConnectionHandler);

      ByteStream result = mConnectionHandler.Send(toSend, true);
      Dus.Assert(result!=null, "The connection was lost unexpectedly during method call but 'WindowsActivationControl.GetWindowsInstallationId' has a return value or out params!", "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\WindowsActivationControlProxy.cs", 131);
      string returnValue = StringMarshaller.Decode(result.Reader, mConnectionHandler);
      mConnectionHandler.Free(result);
      GC.KeepAlive(this);
      return returnValue;
    }

    public void OfflineActivationRequest(string windowsInstallationId, string confirmationId, IWindowsActivationReplyHandler resultHandler)
    {
      Int32 funcLength = 9;
      // String sizes come from StringMarshaller and depend on the values. The total is the 9-byte
      // header, plus both strings, plus 4 for the handler id.
      funcLength += StringMarshaller.SizeOf(windowsInstallationId);
      funcLength += StringMarshaller.SizeOf(confirmationId);
      funcLength += WindowsActivationReplyHandlerMarshaller.SizeOf(resultHandler);
      ByteStream toSend = mConnectionHandler.Allocate(funcLength);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (Int32)(FunctionID.WINDOWSACTIVATIONCONTROL_OFFLINE_ACTIVATION_REQUEST), mConnectionHandler);
      StringMarshaller.Encode(toSend.Writer, windowsInstallationId, mConnectionHandler);
      StringMarshaller.Encode(toSend.Writer, confirmationId, mConnectionHandler);
      WindowsActivationReplyHandlerMarshaller.Encode(toSend.Writer, resultHandler, mConnectionHandler, mBrokers);

      ByteStream result = mConnectionHandler.Send(toSend, true);
      mConnectionHandler.Free(result);
      GC.KeepAlive(resultHandler);
      GC.KeepAlive(this);
    }

    public List<WindowsActivationCountryPhoneNumbers> GetWindowsActivationCountryPhoneNumbersList()
    {
      Int32 funcLength = 9;
      ByteStream toSend = mConnectionHandler.Allocate(funcLength);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (Int32)(FunctionID.WINDOWSACTIVATIONCONTROL_GET_WINDOWS_ACTIVATION_COUNTRY_PHONE_NUMBERS_LIST), mConnectionHandler);

      ByteStream result = mConnectionHandler.Send(toSend, true);
      Dus.Assert(result!=null, "The connection was lost unexpectedly during method call but 'WindowsActivationControl.GetWindowsActivationCountryPhoneNumbersList' has a return value or out params!", "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\WindowsActivationControlProxy.cs", 173);
      List< WindowsActivationCountryPhoneNumbers > returnValue = WindowsActivationCountryPhoneNumbersListMarshaller.Decode(result.Reader, mConnectionHandler, mBrokers);
      mConnectionHandler.Free(result);
      GC.KeepAlive(this);
      return returnValue;
    }

    private bool mDisposed = false;
    private ConnectionHandler mConnectionHandler;
    private readonly IInterfaceBrokers mBrokers;
    /// <summary>
    /// Starts at 1, for the reference the proxy stands for when it is created.
    /// IncreaseReferenceCount raises it, and the whole count is sent on release.
    /// </summary>
    private Int32 mReferenceCount = 1;
    private Byte mModuleId;
  }
} // namespace Cosi
