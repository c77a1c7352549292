namespace Ixvera.IFace.Cosi
{
    using System;
    using Ixvera.Proglibs.Ipc2;

    /// <summary>
    /// This class is generated on code generation stage,
    /// do not change it
    /// </summary>
    internal class NetworkAdapterProxy : INetworkAdapter, IProxy
    {
        /// <summary>
        /// Set by ReleaseReferences before anything else, so the finalizer skips the release once
        /// it has already happened.
        /// </summary>
        private bool mDisposed = false;
        /// <summary>
        /// The connection that allocates, sends and frees every stream in this class; it also
        /// reports whether the peer is still connected, and RemoveProxy unregisters this proxy from
        /// it by stub id.
        /// </summary>
        private ConnectionHandler mConnectionHandler;
        /// <summary>
        /// Handed to the marshallers of observers, test replies and settings structures, which take
        /// it as an extra argument, unlike the string, byte, int and bool marshallers.
        /// </summary>
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Resolved once in the constructor from the module name and written as the second header
        /// field of every request.
        /// </summary>
        private byte mModuleId = default(byte);
        /// <summary>
        /// Id of the remote stub this proxy talks to; it is the first header field of every request
        /// and the key used to unregister the proxy.
        /// </summary>
        public int StubId { get; }
        /// <summary>
        /// Starts at 1 for the reference held at creation, and each IncreaseReferenceCount adds
        /// one. ReleaseReferences sends the whole count so the stub can subtract it in one step.
        /// For example, two extra increments give 3, and the stub's count drops by 3.
        /// </summary>
        private int mReferenceCount = 1;

        internal NetworkAdapterProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("cosi");
        }

        ~NetworkAdapterProxy()
        {
            try
            {
                // Only release when ReleaseReferences has not already run, so the stub's count is
                // not lowered twice for the same proxy.
                if (!mDisposed)
                {
                    ReleaseReferences();
                }
            }
            // a finalizer must not throw
            catch (Exception)
            { }
        }

        public void ReleaseReferences()
        {
            // Marked before any sending, so a later finalizer run will not repeat the release even
            // if the send below throws.
            mDisposed = true;
            // When the connection is gone, no message is sent, but the proxy is still removed
            // locally at the end.
            if (mConnectionHandler.IsConnected)
            {
                // 13 bytes is the 9-byte header (4-byte stub id, 1-byte module id, 4-byte function
                // id) plus 4 bytes for the reference count.
                ByteStream bs = mConnectionHandler.Allocate(13);
                IntMarshaller.Encode(bs.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(bs.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(bs.Writer, (int)FunctionID.NETWORKADAPTER__REMOVE_REF, mConnectionHandler);
                // The stub reads this field as the amount to subtract from its own count.
                IntMarshaller.Encode(bs.Writer, mReferenceCount, mConnectionHandler);
                ByteStream ch = mConnectionHandler.Send(bs, true);
                // The reply to a remove-ref carries no data and is only handed back to the
                // handler.
                mConnectionHandler.Free(ch);
            }
            mConnectionHandler.RemoveProxy(StubId);
        }

        public void IncreaseReferenceCount()
        {
            // Locked on the instance, so increments from several threads are not lost.
            lock (this)
            {
                ++mReferenceCount;
            }
        }

        /// <summary>
        /// The request holds the header, then the client name, then the observer as written by its
        /// marshaller.
        /// </summary>
        public void Subscribe(string clientName, INetworkStatusNotifications observer)
        { 
            // 9 bytes covers the header; the argument sizes are added so the stream is allocated
            // once at its full length before anything is written.
            int totalSize = 9;
            totalSize += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(clientName);
            totalSize += Ixvera.IFace.Cosi.NetworkStatusNotificationsMarshaller.SizeOf(observer);

            Ixvera.Proglibs.Ipc2.ByteStream byteStreamA = mConnectionHandler.Allocate(totalSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(byteStreamA.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, (int)FunctionID.NETWORKADAPTER_SUBSCRIBE, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(byteStreamA.Writer, clientName, mConnectionHandler);
            Ixvera.IFace.Cosi.NetworkStatusNotificationsMarshaller.Encode(byteStreamA.Writer, observer, mConnectionHandler, mBrokers);
            Ixvera.Proglibs.Ipc2.ByteStream byteStreamB = mConnectionHandler.Send(byteStreamA, true);
            // The reply is freed unread because Subscribe returns nothing.
            mConnectionHandler.Free(byteStreamB);
            // Keeps the observer reachable until the request has been sent and answered, so it
            // cannot be collected while only its encoded form is in flight.
            System.GC.KeepAlive(observer);
            // Keeps this proxy alive until after the call; otherwise the finalizer could run
            // ReleaseReferences and drop the remote reference while the request is still in
            // flight.
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Same request layout as Subscribe, without the client name.
        /// </summary>
        public void Unsubscribe(INetworkStatusNotifications observer)
        { 
            int totalSize = 9;
            totalSize += Ixvera.IFace.Cosi.NetworkStatusNotificationsMarshaller.SizeOf(observer);

            Ixvera.Proglibs.Ipc2.ByteStream byteStreamA = mConnectionHandler.Allocate(totalSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(byteStreamA.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, (int)FunctionID.NETWORKADAPTER_UNSUBSCRIBE, mConnectionHandler);
            Ixvera.IFace.Cosi.NetworkStatusNotificationsMarshaller.Encode(byteStreamA.Writer, observer, mConnectionHandler, mBrokers);
            Ixvera.Proglibs.Ipc2.ByteStream byteStreamB = mConnectionHandler.Send(byteStreamA, true);
            mConnectionHandler.Free(byteStreamB);
            System.GC.KeepAlive(observer);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Getters send only the 9-byte header and decode their result from the reply stream.
        /// </summary>
        public string GetName()
        { 
            string result;
            int totalSize = 9;

            Ixvera.Proglibs.Ipc2.ByteStream byteStreamA = mConnectionHandler.Allocate(totalSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(byteStreamA.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, (int)FunctionID.NETWORKADAPTER_GET_NAME, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteStream byteStreamB = mConnectionHandler.Send(byteStreamA, true);
            // A null reply means the connection dropped and there is nothing to decode, so it is
            // checked with an assertion before the read.
            Ixvera.Proglibs.Dus.Dus.Assert(null != byteStreamB, "The connection was lost unexpectedly during method call but 'NetworkAdapter.GetName' has a return value or out params!");
            // Decoded before Free, since freeing hands the stream back to the handler.
            result = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(byteStreamB.Reader, mConnectionHandler);
            mConnectionHandler.Free(byteStreamB);
            System.GC.KeepAlive(this);
            return result;
        }

        public string GetMacAddress()
        { 
            string result;
            int totalSize = 9;

            Ixvera.Proglibs.Ipc2.ByteStream byteStreamA = mConnectionHandler.Allocate(totalSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(byteStreamA.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, (int)FunctionID.NETWORKADAPTER_GET_MAC_ADDRESS, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteStream byteStreamB = mConnectionHandler.Send(byteStreamA, true);
            Ixvera.Proglibs.Dus.Dus.Assert(null != byteStreamB, "The connection was lost unexpectedly during method call but 'NetworkAdapter.GetMacAddress' has a return value or out params!");
            result = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(byteStreamB.Reader, mConnectionHandler);
            mConnectionHandler.Free(byteStreamB);
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Structured results are decoded with the brokers as well, unlike the string and bool
        /// results.
        /// </summary>
        public Ixvera.IFace.Cosi.LinkInfo GetLinkInfo()
        { 
            Ixvera.IFace.Cosi.LinkInfo result;
            int totalSize = 9;

            Ixvera.Proglibs.Ipc2.ByteStream byteStreamA = mConnectionHandler.Allocate(totalSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(byteStreamA.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, (int)FunctionID.NETWORKADAPTER_GET_LINK_INFO, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteStream byteStreamB = mConnectionHandler.Send(byteStreamA, true);
            Ixvera.Proglibs.Dus.Dus.Assert(null != byteStreamB, "The connection was lost unexpectedly during method call but 'NetworkAdapter.GetLinkInfo' has a return value or out params!");
            result = Ixvera.IFace.Cosi.LinkInfoMarshaller.Decode(byteStreamB.Reader, mConnectionHandler, mBrokers);
            mConnectionHandler.Free(byteStreamB);
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Setters add their single argument's size to the header, append the argument after it and
        /// read nothing from the reply.
        /// </summary>
        public void SetLinkInfo(Ixvera.IFace.Cosi.LinkInfo info)
        { 
            int totalSize = 9;
            totalSize += Ixvera.IFace.Cosi.LinkInfoMarshaller.SizeOf(info);

            Ixvera.Proglibs.Ipc2.ByteStream byteStreamA = mConnectionHandler.Allocate(totalSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(byteStreamA.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, (int)FunctionID.NETWORKADAPTER_SET_LINK_INFO, mConnectionHandler);
            Ixvera.IFace.Cosi.LinkInfoMarshaller.Encode(byteStreamA.Writer, info, mConnectionHandler, mBrokers);
            Ixvera.Proglibs.Ipc2.ByteStream byteStreamB = mConnectionHandler.Send(byteStreamA, true);
            mConnectionHandler.Free(byteStreamB);
            System.GC.KeepAlive(this);
        }

        public Ixvera.IFace.Cosi.IpSettings GetIpSettings()
        { 
            Ixvera.IFace.Cosi.IpSettings result;
            int totalSize = 9;

            Ixvera.Proglibs.Ipc2.ByteStream byteStreamA = mConnectionHandler.Allocate(totalSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(byteStreamA.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, (int)FunctionID.NETWORKADAPTER_GET_IP_SETTINGS, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteStream byteStreamB = mConnectionHandler.Send(byteStreamA, true);
            Ixvera.Proglibs.Dus.Dus.Assert(null != byteStreamB, "The connection was lost unexpectedly during method call but 'NetworkAdapter.GetIpSettings' has a return value or out params!");
            result = Ixvera.IFace.Cosi.IpSettingsMarshaller.Decode(byteStreamB.Reader, mConnectionHandler, mBrokers);
            mConnectionHandler.Free(byteStreamB);
            System.GC.KeepAlive(this);
            return result;
        }

        public void SetIpSettings(Ixvera.IFace.Cosi.IpSettings settings)
        { 
            int totalSize = 9;
            totalSize += Ixvera.IFace.Cosi.IpSettingsMarshaller.SizeOf(settings);

            Ixvera.Proglibs.Ipc2.ByteStream byteStreamA = mConnectionHandler.Allocate(totalSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(byteStreamA.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, (int)FunctionID.NETWORKADAPTER_SET_IP_SETTINGS, mConnectionHandler);
            Ixvera.IFace.Cosi.IpSettingsMarshaller.Encode(byteStreamA.Writer, settings, mConnectionHandler, mBrokers);
            Ixvera.Proglibs.Ipc2.ByteStream byteStreamB = mConnectionHandler.Send(byteStreamA, true);
            mConnectionHandler.Free(byteStreamB);
            System.GC.KeepAlive(this);
        }

        public void SetIpV6Enabled(bool ipv6Enabled)
        { 
            int totalSize = 9;
            totalSize += Ixvera.Proglibs.Ipc2.BoolMarshaller.SizeOf(ipv6Enabled);

            Ixvera.Proglibs.Ipc2.ByteStream byteStreamA = mConnectionHandler.Allocate(totalSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(byteStreamA.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, (int)FunctionID.NETWORKADAPTER_SET_IPV6_ENABLED, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.BoolMarshaller.Encode(byteStreamA.Writer, ipv6Enabled, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteStream byteStreamB = mConnectionHandler.Send(byteStreamA, true);
            mConnectionHandler.Free(byteStreamB);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// The bool result is decoded from the reply just as the string getters decode theirs.
        /// </summary>
        public bool GetIpV6Enabled()
        { 
            bool result;
            int totalSize = 9;

            Ixvera.Proglibs.Ipc2.ByteStream byteStreamA = mConnectionHandler.Allocate(totalSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(byteStreamA.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, (int)FunctionID.NETWORKADAPTER_GET_IPV6_ENABLED, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteStream byteStreamB = mConnectionHandler.Send(byteStreamA, true);
            Ixvera.Proglibs.Dus.Dus.Assert(null != byteStreamB, "The connection was lost unexpectedly during method call but 'NetworkAdapter.GetIpV6Enabled' has a return value or out params!");
            result = Ixvera.Proglibs.Ipc2.BoolMarshaller.Decode(byteStreamB.Reader, mConnectionHandler);
            mConnectionHandler.Free(byteStreamB);
            System.GC.KeepAlive(this);
            return result;
        }

        public Ixvera.IFace.Cosi.IpV6Settings GetIpV6Settings()
        { 
            Ixvera.IFace.Cosi.IpV6Settings result;
            int totalSize = 9;

            Ixvera.Proglibs.Ipc2.ByteStream byteStreamA = mConnectionHandler.Allocate(totalSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(byteStreamA.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, (int)FunctionID.NETWORKADAPTER_GET_IPV6_SETTINGS, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteStream byteStreamB = mConnectionHandler.Send(byteStreamA, true);
            Ixvera.Proglibs.Dus.Dus.Assert(null != byteStreamB, "The connection was lost unexpectedly during method call but 'NetworkAdapter.GetIpV6Settings' has a return value or out params!");
            result = Ixvera.IFace.Cosi.IpV6SettingsMarshaller.Decode(byteStreamB.Reader, mConnectionHandler, mBrokers);
            mConnectionHandler.Free(byteStreamB);
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Same layout as SetIpSettings, with the IPv6 settings marshaller.
        /// </summary>
        public void SetIpV6Settings(Ixvera.IFace.Cosi.IpV6Settings settings)
        { 
            int totalSize = 9;
            totalSize += Ixvera.IFace.Cosi.IpV6SettingsMarshaller.SizeOf(settings);

            Ixvera.Proglibs.Ipc2.ByteStream byteStreamA = mConnectionHandler.Allocate(totalSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(byteStreamA.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, (int)FunctionID.NETWORKADAPTER_SET_IPV6_SETTINGS, mConnectionHandler);
            Ixvera.IFace.Cosi.IpV6SettingsMarshaller.Encode(byteStreamA.Writer, settings, mConnectionHandler, mBrokers);
            Ixvera.Proglibs.Ipc2.ByteStream byteStreamB = mConnectionHandler.Send(byteStreamA, true);
            mConnectionHandler.Free(byteStreamB);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// The address string comes first, then testReply, which is kept alive below until the
        /// reply arrives.
        /// </summary>
        public void TestNetworkConnection(string ipAddress, Ixvera.IFace.Cosi.ITestReplies testReply)
        { 
            int totalSize = 9;
            totalSize += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(ipAddress);
            totalSize += Ixvera.IFace.Cosi.TestRepliesMarshaller.SizeOf(testReply);

            Ixvera.Proglibs.Ipc2.ByteStream byteStreamA = mConnectionHandler.Allocate(totalSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(byteStreamA.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, (int)FunctionID.NETWORKADAPTER_TEST_NETWORK_CONNECTION, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(byteStreamA.Writer, ipAddress, mConnectionHandler);
            Ixvera.IFace.Cosi.TestRepliesMarshaller.Encode(byteStreamA.Writer, testReply, mConnectionHandler, mBrokers);
            Ixvera.Proglibs.Ipc2.ByteStream byteStreamB = mConnectionHandler.Send(byteStreamA, true);
            mConnectionHandler.Free(byteStreamB);
            System.GC.KeepAlive(testReply);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Header plus testReply only; no result is read from the reply.
        /// </summary>
        public void ValidateDotOneX(Ixvera.IFace.Cosi.ITestReplies testReply)
        { 
            int totalSize = 9;
            totalSize += Ixvera.IFace.Cosi.TestRepliesMarshaller.SizeOf(testReply);

            Ixvera.Proglibs.Ipc2.ByteStream byteStreamA = mConnectionHandler.Allocate(totalSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(byteStreamA.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, (int)FunctionID.NETWORKADAPTER_VALIDATE_DOT_ONE_X, mConnectionHandler);
            Ixvera.IFace.Cosi.TestRepliesMarshaller.Encode(byteStreamA.Writer, testReply, mConnectionHandler, mBrokers);
            Ixvera.Proglibs.Ipc2.ByteStream byteStreamB = mConnectionHandler.Send(byteStreamA, true);
            mConnectionHandler.Free(byteStreamB);
            System.GC.KeepAlive(testReply);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Same layout as TestNetworkConnection, with the job owner string in place of the address.
        /// </summary>
        public void TestLprSubmission(string jobOwner, Ixvera.IFace.Cosi.ITestReplies testReply)
        { 
            int totalSize = 9;
            totalSize += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(jobOwner);
            totalSize += Ixvera.IFace.Cosi.TestRepliesMarshaller.SizeOf(testReply);

            Ixvera.Proglibs.Ipc2.ByteStream byteStreamA = mConnectionHandler.Allocate(totalSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(byteStreamA.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(byteStreamA.Writer, (int)FunctionID.NETWORKADAPTER_TEST_LPR_SUBMISSION, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(byteStreamA.Writer, jobOwner, mConnectionHandler);
            Ixvera.IFace.Cosi.TestRepliesMarshaller.Encode(byteStreamA.Writer, testReply, mConnectionHandler, mBrokers);
            Ixvera.Proglibs.Ipc2.ByteStream byteStreamB = mConnectionHandler.Send(byteStreamA, true);
            mConnectionHandler.Free(byteStreamB);
            System.GC.KeepAlive(testReply);
            System.GC.KeepAlive(this);
        }

    }
}
