/*
 * Exposes the secure-channel settings of the remote end as ordinary method calls. Each method
 * builds a message of stub id, module byte, function id and any argument, sends it through the
 * shared connection handler and reads its response. Setters without a result free the response
 * straight away. The getters and SetWebServerEnabled assert that a response came back and decode
 * an int or bool from it before freeing it. The proxy holds a reference on the remote stub,
 * counted locally and returned in a single remove-ref message when the proxy is released or
 * finalized.
 */
using System;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{  
internal class SecureChannelConfiguratorProxy: ISecureChannelConfigurator, IProxy {
    private bool mDisposed = false;

    public int StubId
    {
        get;
    }

    private ConnectionHandler mConnectionHandler = null;
    /// <summary>
    /// Starts at 1 and grows under a lock; the value sent on release lets the stub subtract every
    /// increment in one step, for example 4 after three increments.
    /// </summary>
    private int mReferenceCount = 1;
    private readonly IInterfaceBrokers mBrokers;
    /// <summary>
    /// Module byte for "cosi", looked up once from the connection handler and written into every
    /// message.
    /// </summary>
    private byte mModuleId;

    internal SecureChannelConfiguratorProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
    {
        this.StubId = stubId;
        this.mConnectionHandler = connectionHandler;
        this.mBrokers = brokers;
        this.mModuleId = mConnectionHandler.GetModuleId("cosi");
    }

    ~SecureChannelConfiguratorProxy()
    {
        try
        {
            // Skipped when ReleaseReferences already ran, so the remote count is not lowered
            // twice.
            if (!mDisposed)
            {
                this.ReleaseReferences();
            }
        }
        catch (Exception)
        {
            // Ignore - Avoid unhandled GC thread exceptions.
        }
    }

    public void ReleaseReferences()
    {
        // Marked before sending, so a failure in the send below still stops the finalizer from
        // trying again.
        mDisposed = true;
        // With no connection no remove-ref can be sent; only the local proxy entry is dropped
        // below.
        if (mConnectionHandler.IsConnected)
        {
            // Sized as the signature plus one int for the reference count.
            ByteStream message = mConnectionHandler.Allocate(GlobalDefinitions.FUNCTION_SIGNATURE_SIZE + IntMarshaller.SIZE_OF);
            IntMarshaller.Encode(message.Writer, this.StubId, mConnectionHandler);
            ByteMarshaller.Encode(message.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(message.Writer, (int)FunctionID.SECURECHANNELCONFIGURATOR__REMOVE_REF, mConnectionHandler);
            // Sends the full local count, not 1, so the stub drops every reference this proxy
            // held.
            IntMarshaller.Encode(message.Writer, mReferenceCount, mConnectionHandler);
            ByteStream response = mConnectionHandler.Send(message, true);
            mConnectionHandler.Free(response);
        }
        mConnectionHandler.RemoveProxy(this.StubId);
    }

    public void IncreaseReferenceCount()
    {
        // The lock makes concurrent increments on this proxy all take effect.
        lock (this)
        {
            mReferenceCount++;
        }
    }

    public void SetHttpsPort(int portNumber)
    {
        int size = GlobalDefinitions.FUNCTION_SIGNATURE_SIZE;
        // The message size is the signature plus the encoded int argument.
        size += IntMarshaller.SizeOf(portNumber);

        ByteStream message = mConnectionHandler.Allocate(size);
        IntMarshaller.Encode(message.Writer, this.StubId, mConnectionHandler);
        ByteMarshaller.Encode(message.Writer, this.mModuleId, mConnectionHandler);
        IntMarshaller.Encode(message.Writer, (int)FunctionID.SECURECHANNELCONFIGURATOR_SET_HTTPS_PORT, mConnectionHandler);
        IntMarshaller.Encode(message.Writer, portNumber, mConnectionHandler);
        // The response carries no data for this method and is freed unread.
        ByteStream response = mConnectionHandler.Send(message, true);
        mConnectionHandler.Free(response);

        // Keeps this proxy alive until the call is complete, so the finalizer cannot send a
        // remove-ref for the stub while the request is in flight.
        GC.KeepAlive(this);
    }

    public int GetHttpsPort()
    {
        int size = GlobalDefinitions.FUNCTION_SIGNATURE_SIZE;
        ByteStream message = mConnectionHandler.Allocate(size);
        IntMarshaller.Encode(message.Writer, this.StubId, mConnectionHandler);
        ByteMarshaller.Encode(message.Writer, this.mModuleId, mConnectionHandler);
        IntMarshaller.Encode(message.Writer, (int)FunctionID.SECURECHANNELCONFIGURATOR_GET_HTTPS_PORT, mConnectionHandler);
        ByteStream response = mConnectionHandler.Send(message, true);
        // A null response means the connection was lost; because a value must be returned, this is
        // checked by assertion before anything is decoded.
        Ixvera.Proglibs.Dus.Dus.Assert(response != null, "The connection was lost unexpectedly during method call but 'SecureChannelConfigurator.GetHttpsPort' has a return value or out params!", "DUS");
        // The reply holds just the int written by the stub's matching case.
        int returnValue = IntMarshaller.Decode(response.Reader, mConnectionHandler);
        mConnectionHandler.Free(response);

        GC.KeepAlive(this);
        return returnValue;
    }

    /// <summary>
    /// Same message layout as SetHttpsPort, differing only in the function id.
    /// </summary>
    public void SetHttpAlternatePort(int portNumber)
    {
        int size = GlobalDefinitions.FUNCTION_SIGNATURE_SIZE;
        size += IntMarshaller.SizeOf(portNumber);

        ByteStream message = mConnectionHandler.Allocate(size);
        IntMarshaller.Encode(message.Writer, this.StubId, mConnectionHandler);
        ByteMarshaller.Encode(message.Writer, this.mModuleId, mConnectionHandler);
        IntMarshaller.Encode(message.Writer, (int)FunctionID.SECURECHANNELCONFIGURATOR_SET_HTTP_ALTERNATE_PORT, mConnectionHandler);
        IntMarshaller.Encode(message.Writer, portNumber, mConnectionHandler);
        ByteStream response = mConnectionHandler.Send(message, true);
        mConnectionHandler.Free(response);

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Same layout as GetHttpsPort; the decoded int is whatever the remote instance returns for its
    /// alternate port.
    /// </summary>
    public int GetHttpAlternatePort()
    {
        int size = GlobalDefinitions.FUNCTION_SIGNATURE_SIZE;
        ByteStream message = mConnectionHandler.Allocate(size);
        IntMarshaller.Encode(message.Writer, this.StubId, mConnectionHandler);
        ByteMarshaller.Encode(message.Writer, this.mModuleId, mConnectionHandler);
        IntMarshaller.Encode(message.Writer, (int)FunctionID.SECURECHANNELCONFIGURATOR_GET_HTTP_ALTERNATE_PORT, mConnectionHandler);
        ByteStream response = mConnectionHandler.Send(message, true);
        Ixvera.Proglibs.Dus.Dus.Assert(response != null, "The connection was lost unexpectedly during method call but 'SecureChannelConfigurator.GetHttpAlternatePort' has a return value or out params!", "DUS");
        int returnValue = IntMarshaller.Decode(response.Reader, mConnectionHandler);
        mConnectionHandler.Free(response);

        GC.KeepAlive(this);
        return returnValue;
    }

    /// <summary>
    /// The timeout int is passed through unchanged; no unit or range is applied on this side.
    /// </summary>
    public void SetWebUserSessionTimeout(int timeout)
    {
        int size = GlobalDefinitions.FUNCTION_SIGNATURE_SIZE;
        size += IntMarshaller.SizeOf(timeout);

        ByteStream message = mConnectionHandler.Allocate(size);
        IntMarshaller.Encode(message.Writer, this.StubId, mConnectionHandler);
        ByteMarshaller.Encode(message.Writer, this.mModuleId, mConnectionHandler);
        IntMarshaller.Encode(message.Writer, (int)FunctionID.SECURECHANNELCONFIGURATOR_SET_WEB_USER_SESSION_TIMEOUT, mConnectionHandler);
        IntMarshaller.Encode(message.Writer, timeout, mConnectionHandler);
        ByteStream response = mConnectionHandler.Send(message, true);
        mConnectionHandler.Free(response);

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Returns the remote instance's timeout, decoded from a one-int reply.
    /// </summary>
    public int GetWebUserSessionTimeout()
    {
        int size = GlobalDefinitions.FUNCTION_SIGNATURE_SIZE;
        ByteStream message = mConnectionHandler.Allocate(size);
        IntMarshaller.Encode(message.Writer, this.StubId, mConnectionHandler);
        ByteMarshaller.Encode(message.Writer, this.mModuleId, mConnectionHandler);
        IntMarshaller.Encode(message.Writer, (int)FunctionID.SECURECHANNELCONFIGURATOR_GET_WEB_USER_SESSION_TIMEOUT, mConnectionHandler);
        ByteStream response = mConnectionHandler.Send(message, true);
        Ixvera.Proglibs.Dus.Dus.Assert(response != null, "The connection was lost unexpectedly during method call but 'SecureChannelConfigurator.GetWebUserSessionTimeout' has a return value or out params!", "DUS");
        int returnValue = IntMarshaller.Decode(response.Reader, mConnectionHandler);
        mConnectionHandler.Free(response);

        GC.KeepAlive(this);
        return returnValue;
    }

    /// <summary>
    /// Unlike the other setters this one has a result: the remote bool is decoded from the reply,
    /// so a lost connection trips the assertion here too.
    /// </summary>
    public bool SetWebServerEnabled(bool isEnabled)
    {
        int size = GlobalDefinitions.FUNCTION_SIGNATURE_SIZE;
        // The bool argument is sized by its marshaller rather than assumed to take a fixed number
        // of bytes.
        size += BoolMarshaller.SizeOf(isEnabled);

        ByteStream message = mConnectionHandler.Allocate(size);
        IntMarshaller.Encode(message.Writer, this.StubId, mConnectionHandler);
        ByteMarshaller.Encode(message.Writer, this.mModuleId, mConnectionHandler);
        IntMarshaller.Encode(message.Writer, (int)FunctionID.SECURECHANNELCONFIGURATOR_SET_WEB_SERVER_ENABLED, mConnectionHandler);
        BoolMarshaller.Encode(message.Writer, isEnabled, mConnectionHandler);
        ByteStream response = mConnectionHandler.Send(message, true);
        Ixvera.Proglibs.Dus.Dus.Assert(response != null, "The connection was lost unexpectedly during method call but 'SecureChannelConfigurator.SetWebServerEnabled' has a return value or out params!", "DUS");
        bool returnValue = BoolMarshaller.Decode(response.Reader, mConnectionHandler);
        mConnectionHandler.Free(response);

        GC.KeepAlive(this);
        return returnValue;
    }

    /// <summary>
    /// Reads back the remote enabled flag from a one-bool reply.
    /// </summary>
    public bool GetWebServerEnabled()
    {
        int size = GlobalDefinitions.FUNCTION_SIGNATURE_SIZE;
        ByteStream message = mConnectionHandler.Allocate(size);
        IntMarshaller.Encode(message.Writer, this.StubId, mConnectionHandler);
        ByteMarshaller.Encode(message.Writer, this.mModuleId, mConnectionHandler);
        IntMarshaller.Encode(message.Writer, (int)FunctionID.SECURECHANNELCONFIGURATOR_GET_WEB_SERVER_ENABLED, mConnectionHandler);
        ByteStream response = mConnectionHandler.Send(message, true);
        Ixvera.Proglibs.Dus.Dus.Assert(response != null, "The connection was lost unexpectedly during method call but 'SecureChannelConfigurator.GetWebServerEnabled' has a return value or out params!", "DUS");
        bool returnValue = BoolMarshaller.Decode(response.Reader, mConnectionHandler);
        mConnectionHandler.Free(response);

        GC.KeepAlive(this);
        return returnValue;
    }
}
}
