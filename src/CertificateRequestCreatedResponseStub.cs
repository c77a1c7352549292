/*
 * Receives calls for a certificate-request-created callback and invokes them on the local instance
 * it wraps. Receive reads the module byte and function id, decodes any argument, frees the request
 * buffer and then calls the instance. Each call is answered with an empty reply stream. Remove-ref
 * requests are handed to the connection handler together with the interface type, and the handler
 * may then call DecreaseReferenceCount.
 */
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;
using Ixvera.IFace.Cosi;

namespace Ixvera.IFace.Cosi
{  
internal class CertificateRequestCreatedResponseStub : IStub
{
    internal ICertificateRequestCreatedResponse Instance
    {
        get;
    }

    public int Id { get; }
    public object Key { get; }

    private readonly byte mModuleId;
    private readonly ConnectionHandler mConnection;
    private readonly IInterfaceBrokers mBrokers;
    private int mReferenceCount = 1;

    internal CertificateRequestCreatedResponseStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, ICertificateRequestCreatedResponse instance)
    {
        mModuleId = ch.GetModuleId("cosi");
        Key = key;
        Id = id;
        mConnection = ch;
        mBrokers = brokers;
        Instance = instance;
    }

    public bool LogCall(int methodId)
    {
        return true;
    }

    public ByteStream Receive(ByteStream data, ConnectionHandler ch)
    {
        ByteStream returnValue = null;
        // The module byte is read and discarded; the stub id that precedes it in the proxy's
        // message is not read here.
        ByteMarshaller.Decode(data.Reader, ch);
        int methodIdData = IntMarshaller.Decode(data.Reader, ch);
        FunctionID methodId = (FunctionID)methodIdData;
        switch(methodId)
        {
        case FunctionID.CERTIFICATEREQUESTCREATEDRESPONSE__REMOVE_REF:
        {
            int amount = IntMarshaller.Decode(data.Reader, ch);
            DecreaseReferenceCountLocked(amount);
            returnValue = ch.Allocate(0);
            ch.Free(data);
        }
        break;

        case FunctionID.CERTIFICATEREQUESTCREATEDRESPONSE_CREATED:
        {
            string fullyQualifiedCertificateRequestFile = StringMarshaller.Decode(data.Reader, ch);

            // The argument is fully decoded before the request buffer is freed, so nothing reads
            // from data after this point.
            ch.Free(data);

            Instance.Created(fullyQualifiedCertificateRequestFile);

            int resultSize = 0;
            returnValue = ch.Allocate(resultSize);
        }
        break;

        case FunctionID.CERTIFICATEREQUESTCREATEDRESPONSE_FAILED:
        {
            ch.Free(data);

            Instance.Failed();

            int resultSize = 0;
            returnValue = ch.Allocate(resultSize);
        }
        break;

        default:
        {
            // An unknown function id is reported as fatal rather than answered.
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
        // The amount is the proxy's whole count: for example, a count of 1 here minus an amount of
        // 1 leaves 0, which is returned.
        mReferenceCount -= (amount);
        Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS");
        return mReferenceCount;
    }

    private void DecreaseReferenceCountLocked(int amount)
    {
        mConnection.DecreaseStubReferenceCount(this, amount, typeof(ICertificateRequestCreatedResponse));
    }
}
}
