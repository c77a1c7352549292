/*
 * Receives calls on an activation control. Receive reads the module byte and function id from an
 * incoming request, decodes any arguments, calls the real object in Instance and encodes its
 * result into a reply stream. The leading stub id of the request is not read here. A reference
 * count starting at 1 is lowered by remove-reference messages from the proxy, and that change is
 * routed through the connection handler.
 */
using System;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
  internal class WindowsActivationControlStub: IStub
  {
    internal WindowsActivationControlStub(object key, Int32 id, ConnectionHandler ch, IInterfaceBrokers brokers,
          IWindowsActivationControl instance)
    {
      mModuleId = ch.GetModuleId("cosi");
      Key = key;
      Id = id;
      mConnection = ch;
      mBrokers = brokers;
      Instance = instance;
    }

    internal IWindowsActivationControl Instance { get; private set; }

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
      // These are read in the same order the proxy wrote them: module byte first, then function
      // id.
      Int32 creatorId = ByteMarshaller.Decode(data.Reader, ch);
      Int32 methodId = IntMarshaller.Decode(data.Reader, ch);
      FunctionID functionId = (FunctionID)methodId;
      switch(functionId)
      {
        case FunctionID.WINDOWSACTIVATIONCONTROL__REMOVE_REF:
          Int32 referenceCount = IntMarshaller.Decode(data.Reader, ch);
          // Subtracts the proxy's whole accumulated count in one step, for example 3 for a proxy
          // that held three references.
          DecreaseReferenceCountLocked(referenceCount);
          // Reference removal and void calls still return an allocated, empty reply stream rather
          // than null.
          toReturn = ch.Allocate(0);
          ch.Free(data);
          break;
        case FunctionID.WINDOWSACTIVATIONCONTROL_GET_IS_WINDOWS_ACTIVATED:
          // With no arguments to read, the request buffer is freed before calling into Instance.
          // Where there are arguments, they are decoded first and the buffer is freed afterwards,
          // since it cannot be read once released.
          ch.Free(data);
          bool returnValue = Instance.GetIsWindowsActivated();
          Int32 paramSize = 0;
          paramSize += BoolMarshaller.SizeOf(returnValue);

          toReturn = ch.Allocate(paramSize);
          BoolMarshaller.Encode(toReturn.Writer, returnValue, ch);
          break;
        case FunctionID.WINDOWSACTIVATIONCONTROL_NETWORK_ACTIVATION_REQUEST:
          IWindowsActivationReplyHandler resultHandler = WindowsActivationReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
          ch.Free(data);
          Instance.NetworkActivationRequest(resultHandler);
          Int32 paramSize1 = 0;

          toReturn = ch.Allocate(paramSize1);
          break;
        case FunctionID.WINDOWSACTIVATIONCONTROL_GET_WINDOWS_INSTALLATION_ID:
          ch.Free(data);
          string returnValue1 = Instance.GetWindowsInstallationId();
          Int32 paramSize2 = 0;
          paramSize2 += StringMarshaller.SizeOf(returnValue1);

          toReturn = ch.Allocate(paramSize2);
          StringMarshaller.Encode(toReturn.Writer, returnValue1, ch);
          break;
        case FunctionID.WINDOWSACTIVATIONCONTROL_OFFLINE_ACTIVATION_REQUEST:
          string windowsInstallationId = StringMarshaller.Decode(data.Reader, ch);
          string confirmationId = StringMarshaller.Decode(data.Reader, ch);
          // Decoded in the order the proxy encoded them: both strings first, then the handler id.
          IWindowsActivationReplyHandler resultHandler1 = WindowsActivationReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
          ch.Free(data);
          Instance.OfflineActivationRequest(windowsInstallationId, confirmationId, resultHandler1);
          Int32 paramSize3 = 0;

          toReturn = ch.Allocate(paramSize3);
          break;
        case FunctionID.WINDOWSACTIVATIONCONTROL_GET_WINDOWS_ACTIVATION_COUNTRY_PHONE_NUMBERS_LIST:
          ch.Free(data);
          List< WindowsActivationCountryPhoneNumbers > returnValue3 = Instance.GetWindowsActivationCountryPhoneNumbersList();
          Int32 paramSize4 = 0;
          paramSize4 += WindowsActivationCountryPhoneNumbersListMarshaller.SizeOf(returnValue3);

          toReturn = ch.Allocate(paramSize4);
          WindowsActivationCountryPhoneNumbersListMarshaller.Encode(toReturn.Writer, returnValue3, ch, mBrokers);
          break;
        default:
          // An unknown function id is fatal, and toReturn stays null in that case.
          Dus.Fatal("Unsupported method: " + methodId, "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\WindowsActivationControlStub.cs", 154);
        break;
      }

      return toReturn;
    }

    public void IncreaseReferenceCount()
    {
      mReferenceCount++;
    }

    /// <summary>
    /// Returns the new count. For example, at 3 an amount of 3 gives 0, while an amount of 4 would
    /// give -1 and trip the assertion.
    /// </summary>
    public Int32 DecreaseReferenceCount(Int32 amount)
    {
      mReferenceCount = mReferenceCount - amount;
      Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\WindowsActivationControlStub.cs", 172);
      return mReferenceCount;
    }

    /// <summary>
    /// Does not change mReferenceCount itself. The decrement is handed to the connection handler,
    /// together with this stub and its interface type.
    /// </summary>
    private void DecreaseReferenceCountLocked(Int32 amount)
    {
      mConnection.DecreaseStubReferenceCount(this, amount, typeof (IWindowsActivationControl));
    }

    /// <summary>
    /// Creating the stub counts as the first reference.
    /// </summary>
    private Int32 mReferenceCount = 1;
    private readonly Byte mModuleId;
    private readonly ConnectionHandler mConnection;
    private readonly IInterfaceBrokers mBrokers;
  }
} // namespace Cosi
