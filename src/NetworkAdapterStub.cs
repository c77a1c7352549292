/*
 * Server-side dispatcher for network adapter calls. Receive reads the module id and function id
 * from an incoming request, decodes the arguments in the order the proxy wrote them, calls the
 * matching method on the local INetworkAdapter instance and builds the reply stream. A result is
 * encoded into a reply sized exactly for it, while methods with no result answer with an empty
 * stream. Remove-ref requests are routed through the connection handler with the amount the proxy
 * reports, and DecreaseReferenceCount subtracts and returns what remains.
 */
namespace Ixvera.IFace.Cosi
{
    using System;
    using Ixvera.Proglibs.Ipc2;

    /// <summary>
    /// This class is generated on code generation stage,
    /// do not change it
    /// </summary>
    internal class NetworkAdapterStub : IStub
    {
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Starts at 1. It rises by one per IncreaseReferenceCount and drops by the given amount in
        /// DecreaseReferenceCount, which asserts it never goes negative.
        /// </summary>
        private int mReferenceCount = 1;

        internal NetworkAdapterStub(object key, int id, ConnectionHandler ch, 
            IInterfaceBrokers brokers, INetworkAdapter instance)
        {
            mModuleId = ch.GetModuleId("cosi");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        internal INetworkAdapter Instance { get; }
        public int Id { get; }
        public object Key { get; }

        /// <summary>
        /// Every method id is reported as one to log.
        /// </summary>
        public bool LogCall(int methodId)
        {
            return true;
        }

        /// <summary>
        /// Reading begins at the module id byte, so the stream must already be positioned past the
        /// stub id that the proxy writes first.
        /// </summary>
        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream byteStreamReturnValue = null;

            byte recModuleId = ByteMarshaller.Decode(data.Reader, ch);

            int intFuncId = IntMarshaller.Decode(data.Reader, ch);
            FunctionID funcId = (FunctionID)intFuncId;
            switch (funcId)
            {
                case FunctionID.NETWORKADAPTER__REMOVE_REF:
                {
                    // This field carries the proxy's reference count, used as the amount to
                    // subtract. For example, a proxy incremented twice sends 3, and the count
                    // drops by 3.
                    int subStubId = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);

                    DecreaseReferenceCountLocked(subStubId);
                    // An empty reply answers the releasing proxy's send.
                    byteStreamReturnValue = ch.Allocate(0);
                    ch.Free(data);
                    break;
                }
                case FunctionID.NETWORKADAPTER_SUBSCRIBE:
                {
                    string clientName;
                    INetworkStatusNotifications observer;
                    // Arguments are decoded before data is freed, because freeing returns the
                    // request stream to the handler.
                    clientName = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data.Reader, ch);
                    observer = Ixvera.IFace.Cosi.NetworkStatusNotificationsMarshaller.Decode(data.Reader, ch, mBrokers);
                    ch.Free(data);
                    // The instance is called only after the request is freed, so nothing after
                    // this point may read data.
                    Instance.Subscribe(clientName, observer);
                    //Sync IPC call, the caller is assumed to await the result.
                    int replySize = 0;
                    byteStreamReturnValue = ch.Allocate(replySize);
                    break;
                }
                case FunctionID.NETWORKADAPTER_UNSUBSCRIBE:
                {
                    INetworkStatusNotifications observer;
                    observer = Ixvera.IFace.Cosi.NetworkStatusNotificationsMarshaller.Decode(data.Reader, ch, mBrokers);
                    ch.Free(data);
                    Instance.Unsubscribe(observer);
                    //Sync IPC call, the caller is assumed to await the result.
                    int replySize = 0;
                    byteStreamReturnValue = ch.Allocate(replySize);
                    break;
                }
                case FunctionID.NETWORKADAPTER_GET_NAME:
                {
                    // Getters take no arguments, so the request is freed before the instance is
                    // called.
                    ch.Free(data);
                    string result = Instance.GetName();
                    //Sync IPC call, the caller is assumed to await the result.
                    int replySize = 0;
                    // The reply is sized from the actual result and written by the same marshaller
                    // whose Decode the proxy uses on it.
                    replySize += StringMarshaller.SizeOf(result);
                    byteStreamReturnValue = ch.Allocate(replySize);
                    Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(byteStreamReturnValue.Writer, result, ch);
                    break;
                }
                case FunctionID.NETWORKADAPTER_GET_MAC_ADDRESS:
                {
                    ch.Free(data);
                    string result = Instance.GetMacAddress();
                    //Sync IPC call, the caller is assumed to await the result.
                    int replySize = 0;
                    replySize += StringMarshaller.SizeOf(result);
                    byteStreamReturnValue = ch.Allocate(replySize);
                    Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(byteStreamReturnValue.Writer, result, ch);
                    break;
                }
                case FunctionID.NETWORKADAPTER_GET_LINK_INFO:
                {
                    ch.Free(data);
                    Ixvera.IFace.Cosi.LinkInfo result = Instance.GetLinkInfo();
                    //Sync IPC call, the caller is assumed to await the result.
                    int replySize = 0;
                    replySize += Ixvera.IFace.Cosi.LinkInfoMarshaller.SizeOf(result);
                    byteStreamReturnValue = ch.Allocate(replySize);
                    // Structured results need the brokers when encoded, matching the proxy's
                    // decode.
                    Ixvera.IFace.Cosi.LinkInfoMarshaller.Encode(byteStreamReturnValue.Writer, result, ch, mBrokers);
                    break;
                }
                case FunctionID.NETWORKADAPTER_SET_LINK_INFO:
                {
                    Ixvera.IFace.Cosi.LinkInfo info;
                    info = Ixvera.IFace.Cosi.LinkInfoMarshaller.Decode(data.Reader, ch, mBrokers);
                    ch.Free(data);
                    Instance.SetLinkInfo(info);
                    //Sync IPC call, the caller is assumed to await the result.
                    int replySize = 0;
                    byteStreamReturnValue = ch.Allocate(replySize);
                    break;
                }
                case FunctionID.NETWORKADAPTER_GET_IP_SETTINGS:
                {
                    ch.Free(data);
                    Ixvera.IFace.Cosi.IpSettings result = Instance.GetIpSettings();
                    //Sync IPC call, the caller is assumed to await the result.
                    int replySize = 0;
                    replySize += Ixvera.IFace.Cosi.IpSettingsMarshaller.SizeOf(result);
                    byteStreamReturnValue = ch.Allocate(replySize);
                    Ixvera.IFace.Cosi.IpSettingsMarshaller.Encode(byteStreamReturnValue.Writer, result, ch, mBrokers);
                    break;
                }
                case FunctionID.NETWORKADAPTER_SET_IP_SETTINGS:
                {
                    Ixvera.IFace.Cosi.IpSettings settings;
                    settings = Ixvera.IFace.Cosi.IpSettingsMarshaller.Decode(data.Reader, ch, mBrokers);
                    ch.Free(data);
                    Instance.SetIpSettings(settings);
                    //Sync IPC call, the caller is assumed to await the result.
                    int replySize = 0;
                    byteStreamReturnValue = ch.Allocate(replySize);
                    break;
                }
                case FunctionID.NETWORKADAPTER_SET_IPV6_ENABLED:
                {
                    bool ipv6Enabled;
                    // Setter cases decode their one argument, free the request, call the instance
                    // and answer with an empty stream.
                    ipv6Enabled = Ixvera.Proglibs.Ipc2.BoolMarshaller.Decode(data.Reader, ch);
                    ch.Free(data);
                    Instance.SetIpV6Enabled(ipv6Enabled);
                    //Sync IPC call, the caller is assumed to await the result.
                    int replySize = 0;
                    byteStreamReturnValue = ch.Allocate(replySize);
                    break;
                }
                case FunctionID.NETWORKADAPTER_GET_IPV6_ENABLED:
                {
                    ch.Free(data);
                    bool result = Instance.GetIpV6Enabled();
                    //Sync IPC call, the caller is assumed to await the result.
                    int replySize = 0;
                    replySize += Ixvera.Proglibs.Ipc2.BoolMarshaller.SizeOf(result);
                    byteStreamReturnValue = ch.Allocate(replySize);
                    Ixvera.Proglibs.Ipc2.BoolMarshaller.Encode(byteStreamReturnValue.Writer, result, ch);
                    break;
                }
                case FunctionID.NETWORKADAPTER_GET_IPV6_SETTINGS:
                {
                    ch.Free(data);
                    Ixvera.IFace.Cosi.IpV6Settings result = Instance.GetIpV6Settings();
                    //Sync IPC call, the caller is assumed to await the result.
                    int replySize = 0;
                    replySize += Ixvera.IFace.Cosi.IpV6SettingsMarshaller.SizeOf(result);
                    byteStreamReturnValue = ch.Allocate(replySize);
                    Ixvera.IFace.Cosi.IpV6SettingsMarshaller.Encode(byteStreamReturnValue.Writer, result, ch, mBrokers);
                    break;
                }
                case FunctionID.NETWORKADAPTER_SET_IPV6_SETTINGS:
                {
                    Ixvera.IFace.Cosi.IpV6Settings settings;
                    settings = Ixvera.IFace.Cosi.IpV6SettingsMarshaller.Decode(data.Reader, ch, mBrokers);
                    ch.Free(data);
                    Instance.SetIpV6Settings(settings);
                    //Sync IPC call, the caller is assumed to await the result.
                    int replySize = 0;
                    byteStreamReturnValue = ch.Allocate(replySize);
                    break;
                }
                case FunctionID.NETWORKADAPTER_TEST_NETWORK_CONNECTION:
                {
                    string ipAddress;
                    Ixvera.IFace.Cosi.ITestReplies testReply;
                    ipAddress = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data.Reader, ch);
                    // testReply is decoded with the brokers after the address string, matching the
                    // proxy's write order.
                    testReply = Ixvera.IFace.Cosi.TestRepliesMarshaller.Decode(data.Reader, ch, mBrokers);
                    ch.Free(data);
                    Instance.TestNetworkConnection(ipAddress, testReply);
                    //Sync IPC call, the caller is assumed to await the result.
                    int replySize = 0;
                    byteStreamReturnValue = ch.Allocate(replySize);
                    break;
                }
                case FunctionID.NETWORKADAPTER_VALIDATE_DOT_ONE_X:
                {
                    Ixvera.IFace.Cosi.ITestReplies testReply;
                    testReply = Ixvera.IFace.Cosi.TestRepliesMarshaller.Decode(data.Reader, ch, mBrokers);
                    ch.Free(data);
                    Instance.ValidateDotOneX(testReply);
                    //Sync IPC call, the caller is assumed to await the result.
                    int replySize = 0;
                    byteStreamReturnValue = ch.Allocate(replySize);
                    break;
                }
                case FunctionID.NETWORKADAPTER_TEST_LPR_SUBMISSION:
                {
                    string jobOwner;
                    Ixvera.IFace.Cosi.ITestReplies testReply;
                    jobOwner = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data.Reader, ch);
                    testReply = Ixvera.IFace.Cosi.TestRepliesMarshaller.Decode(data.Reader, ch, mBrokers);
                    ch.Free(data);
                    Instance.TestLprSubmission(jobOwner, testReply);
                    //Sync IPC call, the caller is assumed to await the result.
                    int replySize = 0;
                    byteStreamReturnValue = ch.Allocate(replySize);
                    break;
                }
                default:
                    // Unknown function ids are reported as fatal with the raw number.
                    Ixvera.Proglibs.Dus.Dus.Fatal("Unsupported method: " + intFuncId);
                    break;

            }
            return byteStreamReturnValue;
        }

        public void IncreaseReferenceCount()
        {
            ++mReferenceCount;
        }

        public int DecreaseReferenceCount(int amount)
        {
            // For example, a count of 3 less an amount of 3 returns 0, while a count of 1 less 3
            // gives -2 and trips the assertion.
            mReferenceCount -= amount;
            Ixvera.Proglibs.Dus.Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }

        private void DecreaseReferenceCountLocked(int amount)
        {
            // Goes through the connection handler rather than subtracting directly, and passes the
            // interface type along with the amount.
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(INetworkAdapter));
        }
    }
}
