/*
 * Receives calls on an activation reply handler and passes them to the local object in Instance.
 * Receive reads the module byte and function id. It then either lowers the reference count by the
 * amount the proxy sends, or reports success or failure to Instance. Every supported case returns
 * an empty reply stream, and unknown function ids are fatal.
 */
using System;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
  internal class WindowsActivationReplyHandlerStub: IStub
  {
    internal WindowsActivationReplyHandlerStub(object key, Int32 id, ConnectionHandler ch, IInterfaceBrokers brokers,
          IWindowsActivationReplyHandler instance)
    {
      mModuleId = ch.GetModuleId("cosi");
      Key = key;
      Id = id;
      mConnection = ch;
      mBrokers = brokers;
      Instance = instance;
    }

    internal IWindowsActivationReplyHandler Instance { get; private set; }

    public Int32 Id { get; private set; }
    public object Key { get; private set; }

    public bool LogCall(Int32 methodId)
    {
      // The logic for what to log is located on the server.
      return true;
    }

    public ByteStream Receive(ByteStream data, ConnectionHandler ch)
    {
      ByteStream toReturn = null;
      // The request's leading stub id is not read here; reading starts at the module byte.
      Int32 creatorId = ByteMarshaller.Decode(data.Reader, ch);
      Int32 methodId = IntMarshaller.Decode(data.Reader, ch);
      FunctionID functionId = (FunctionID)methodId;
      switch(functionId)
      {
        case FunctionID.WINDOWSACTIVATIONREPLYHANDLER__REMOVE_REF:
          Int32 referenceCount = IntMarshaller.Decode(data.Reader, ch);
          // The decrement goes through the connection handler rather than changing mReferenceCount
          // directly.
          DecreaseReferenceCountLocked(referenceCount);
          toReturn = ch.Allocate(0);
          ch.Free(data);
          break;
        case FunctionID.WINDOWSACTIVATIONREPLYHANDLER_ACTIVATION_SUCCEEDED:
          // Neither report carries arguments, so the buffer is freed before Instance is called.
          ch.Free(data);
          Instance.ActivationSucceeded();
          Int32 paramSize = 0;

          toReturn = ch.Allocate(paramSize);
          break;
        case FunctionID.WINDOWSACTIVATIONREPLYHANDLER_ACTIVATION_FAILED:
          ch.Free(data);
          Instance.ActivationFailed();
          Int32 paramSize1 = 0;

          toReturn = ch.Allocate(paramSize1);
          break;
        default:
          // toReturn stays null for an unknown id.
          Dus.Fatal("Unsupported method: " + methodId, "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\WindowsActivationReplyHandlerStub.cs", 95);
        break;
      }

      return toReturn;
    }

    public void IncreaseReferenceCount()
    {
      mReferenceCount++;
    }

    public Int32 DecreaseReferenceCount(Int32 amount)
    {
      // A remove-reference amount larger than the current count drives it negative and trips the
      // assertion, for example 1 minus 2.
      mReferenceCount = mReferenceCount - amount;
      Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\WindowsActivationReplyHandlerStub.cs", 113);
      return mReferenceCount;
    }

    private void DecreaseReferenceCountLocked(Int32 amount)
    {
      mConnection.DecreaseStubReferenceCount(this, amount, typeof (IWindowsActivationReplyHandler));
    }

    /// <summary>
    /// Starts at 1, for the reference that exists once the stub is created.
    /// </summary>
    private Int32 mReferenceCount = 1;
    private readonly Byte mModuleId;
    private readonly ConnectionHandler mConnection;
    private readonly IInterfaceBrokers mBrokers;
  }
} // namespace Cosi
