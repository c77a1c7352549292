/*
 * Dispatches secure-channel configuration calls that arrive over the connection to the local
 * instance it wraps. Receive skips the module byte, reads the function id, decodes the argument if
 * the method has one, frees the request and calls the instance. Methods with a result encode it
 * into a reply sized for exactly that value, and the others get an empty reply. Remove-ref
 * requests are forwarded to the connection handler with the interface type, and
 * DecreaseReferenceCount lowers this stub's own count.
 */
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;
using Ixvera.IFace.Cosi;

namespace Ixvera.IFace.Cosi
{  
internal class SecureChannelConfiguratorStub : IStub
{
    internal ISecureChannelConfigurator Instance
    {
        get;
    }

    public int Id { get; }
    public object Key { get; }

    private readonly byte mModuleId;
    private readonly ConnectionHandler mConnection;
    private readonly IInterfaceBrokers mBrokers;
    /// <summary>
    /// Starts at 1 for the reference created with the stub, and must never go below 0.
    /// </summary>
    private int mReferenceCount = 1;

    internal SecureChannelConfiguratorStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, ISecureChannelConfigurator instance)
    {
        mModuleId = ch.GetModuleId("cosi");
        Key = key;
        Id = id;
        mConnection = ch;
        mBrokers = brokers;
        Instance = instance;
    }

    /// <summary>
    /// Every call to this stub is reported as loggable, whatever the method id.
    /// </summary>
    public bool LogCall(int methodId)
    {
        return true;
    }

    public ByteStream Receive(ByteStream data, ConnectionHandler ch)
    {
        ByteStream returnValue = null;
        // Discards the module byte; the stub id written first by the proxy is not read here.
        ByteMarshaller.Decode(data.Reader, ch);
        int methodIdData = IntMarshaller.Decode(data.Reader, ch);
        FunctionID methodId = (FunctionID)methodIdData;
        switch(methodId)
        {
        case FunctionID.SECURECHANNELCONFIGURATOR__REMOVE_REF:
        {
            int amount = IntMarshaller.Decode(data.Reader, ch);
            // Passed to the connection handler instead of changing mReferenceCount directly, with
            // the interface type as the last argument.
            DecreaseReferenceCountLocked(amount);
            // An empty reply is still allocated so the remove-ref request receives a response.
            returnValue = ch.Allocate(0);
            ch.Free(data);
        }
        break;

        case FunctionID.SECURECHANNELCONFIGURATOR_SET_HTTPS_PORT:
        {
            int portNumber = IntMarshaller.Decode(data.Reader, ch);

            // The argument is decoded before the request is freed, and nothing reads data after
            // this.
            ch.Free(data);

            Instance.SetHttpsPort(portNumber);

            int resultSize = 0;
            returnValue = ch.Allocate(resultSize);
        }
        break;

        case FunctionID.SECURECHANNELCONFIGURATOR_GET_HTTPS_PORT:
        {
            ch.Free(data);

            // The result is obtained first so the reply can be sized from it.
            int resJ = Instance.GetHttpsPort();

            int resultSize = 0;
            // The reply size is just the int result, one IntMarshaller size for a port number.
            resultSize += IntMarshaller.SizeOf(resJ);

            returnValue = ch.Allocate(resultSize);
            IntMarshaller.Encode(returnValue.Writer, resJ, ch);
        }
        break;

        case FunctionID.SECURECHANNELCONFIGURATOR_SET_HTTP_ALTERNATE_PORT:
        {
            int portNumber = IntMarshaller.Decode(data.Reader, ch);

            ch.Free(data);

            Instance.SetHttpAlternatePort(portNumber);

            int resultSize = 0;
            returnValue = ch.Allocate(resultSize);
        }
        break;

        case FunctionID.SECURECHANNELCONFIGURATOR_GET_HTTP_ALTERNATE_PORT:
        {
            ch.Free(data);

            int resJ = Instance.GetHttpAlternatePort();

            int resultSize = 0;
            resultSize += IntMarshaller.SizeOf(resJ);

            returnValue = ch.Allocate(resultSize);
            IntMarshaller.Encode(returnValue.Writer, resJ, ch);
        }
        break;

        case FunctionID.SECURECHANNELCONFIGURATOR_SET_WEB_USER_SESSION_TIMEOUT:
        {
            int timeout = IntMarshaller.Decode(data.Reader, ch);

            ch.Free(data);

            Instance.SetWebUserSessionTimeout(timeout);

            int resultSize = 0;
            returnValue = ch.Allocate(resultSize);
        }
        break;

        case FunctionID.SECURECHANNELCONFIGURATOR_GET_WEB_USER_SESSION_TIMEOUT:
        {
            ch.Free(data);

            int resJ = Instance.GetWebUserSessionTimeout();

            int resultSize = 0;
            resultSize += IntMarshaller.SizeOf(resJ);

            returnValue = ch.Allocate(resultSize);
            IntMarshaller.Encode(returnValue.Writer, resJ, ch);
        }
        break;

        case FunctionID.SECURECHANNELCONFIGURATOR_SET_WEB_SERVER_ENABLED:
        {
            bool isEnabled = BoolMarshaller.Decode(data.Reader, ch);

            ch.Free(data);

            // Passes on whatever bool the instance returns, which the proxy's SetWebServerEnabled
            // hands back to its caller.
            bool resB = Instance.SetWebServerEnabled(isEnabled);

            int resultSize = 0;
            resultSize += BoolMarshaller.SizeOf(resB);

            returnValue = ch.Allocate(resultSize);
            BoolMarshaller.Encode(returnValue.Writer, resB, ch);
        }
        break;

        case FunctionID.SECURECHANNELCONFIGURATOR_GET_WEB_SERVER_ENABLED:
        {
            ch.Free(data);

            bool resB = Instance.GetWebServerEnabled();

            int resultSize = 0;
            resultSize += BoolMarshaller.SizeOf(resB);

            returnValue = ch.Allocate(resultSize);
            BoolMarshaller.Encode(returnValue.Writer, resB, ch);
        }
        break;

        default:
        {
            // An unrecognised function id is reported as fatal through Dus.
            Dus.Fatal("Unsupported method: " + methodIdData, "DUS");
        }
        break;
        }

        return returnValue;
    }

    public void IncreaseReferenceCount()
    {
        mReferenceCount++;
    }

    public int DecreaseReferenceCount(int amount)
    {
        // For example, a count of 2 and an amount of 2 gives 0, while an amount of 3 would give -1
        // and fail the assertion.
        mReferenceCount -= (amount);
        Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS");
        return mReferenceCount;
    }

    private void DecreaseReferenceCountLocked(int amount)
    {
        mConnection.DecreaseStubReferenceCount(this, amount, typeof(ISecureChannelConfigurator));
    }
}
}
