/*
 * Forwards calls on a certificate-request-created callback to a stub at the other end of the
 * connection, building one binary message per call. Each message starts with the stub id, the
 * module byte and a function id, followed by any arguments. It is sent through the shared
 * connection handler, and the response buffer is freed afterwards. A local reference count is kept
 * and sent in one remove-ref message when the proxy is released, either explicitly or from the
 * finalizer.
 */
using System;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{  
internal class CertificateRequestCreatedResponseProxy: ICertificateRequestCreatedResponse, IProxy {
    private bool mDisposed = false;

    public int StubId
    {
        get;
    }

    private ConnectionHandler mConnectionHandler = null;
    /// <summary>
    /// Starts at 1 for the reference held at creation, and ReleaseReferences sends the whole value:
    /// for example, after two increments it sends 3.
    /// </summary>
    private int mReferenceCount = 1;
    private readonly IInterfaceBrokers mBrokers;
    private byte mModuleId;

    internal CertificateRequestCreatedResponseProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
    {
        this.StubId = stubId;
        this.mConnectionHandler = connectionHandler;
        this.mBrokers = brokers;
        this.mModuleId = mConnectionHandler.GetModuleId("cosi");
    }

    ~CertificateRequestCreatedResponseProxy()
    {
        try
        {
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
        // Set first so the finalizer will not send a second remove-ref after an explicit release,
        // even if the send below throws.
        mDisposed = true;
        if (mConnectionHandler.IsConnected)
        {
            ByteStream message = mConnectionHandler.Allocate(GlobalDefinitions.FUNCTION_SIGNATURE_SIZE + IntMarshaller.SIZE_OF);
            IntMarshaller.Encode(message.Writer, this.StubId, mConnectionHandler);
            ByteMarshaller.Encode(message.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(message.Writer, (int)FunctionID.CERTIFICATEREQUESTCREATEDRESPONSE__REMOVE_REF, mConnectionHandler);
            IntMarshaller.Encode(message.Writer, mReferenceCount, mConnectionHandler);
            ByteStream response = mConnectionHandler.Send(message, true);
            mConnectionHandler.Free(response);
        }
        // Runs even when disconnected, so the handler stops tracking this proxy although no
        // message could be sent.
        mConnectionHandler.RemoveProxy(this.StubId);
    }

    public void IncreaseReferenceCount()
    {
        lock (this)
        {
            mReferenceCount++;
        }
    }

    public void Created(System.String fullyQualifiedCertificateRequestFile)
    {
        int size = GlobalDefinitions.FUNCTION_SIGNATURE_SIZE;
        size += StringMarshaller.SizeOf(fullyQualifiedCertificateRequestFile);

        ByteStream message = mConnectionHandler.Allocate(size);
        IntMarshaller.Encode(message.Writer, this.StubId, mConnectionHandler);
        ByteMarshaller.Encode(message.Writer, this.mModuleId, mConnectionHandler);
        IntMarshaller.Encode(message.Writer, (int)FunctionID.CERTIFICATEREQUESTCREATEDRESPONSE_CREATED, mConnectionHandler);
        StringMarshaller.Encode(message.Writer, fullyQualifiedCertificateRequestFile, mConnectionHandler);
        ByteStream response = mConnectionHandler.Send(message, true);
        mConnectionHandler.Free(response);

        // Keeps the proxy reachable until the reply is back, so the finalizer cannot release the
        // remote reference while the call is still running.
        GC.KeepAlive(this);
    }

    public void Failed()
    {
        int size = GlobalDefinitions.FUNCTION_SIGNATURE_SIZE;
        ByteStream message = mConnectionHandler.Allocate(size);
        IntMarshaller.Encode(message.Writer, this.StubId, mConnectionHandler);
        ByteMarshaller.Encode(message.Writer, this.mModuleId, mConnectionHandler);
        IntMarshaller.Encode(message.Writer, (int)FunctionID.CERTIFICATEREQUESTCREATEDRESPONSE_FAILED, mConnectionHandler);
        ByteStream response = mConnectionHandler.Send(message, true);
        mConnectionHandler.Free(response);

        GC.KeepAlive(this);
    }
}
}
