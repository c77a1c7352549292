using System;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
    internal class ProxySettingsProxy :
        IProxySettings
        , Ixvera.Proglibs.Ipc2.IProxy
    {
        /// <summary>
        /// Set at the start of ReleaseReferences so that the finalizer skips a second release once
        /// references were released explicitly; the getter methods do not check it.
        /// </summary>
        private bool mDisposed;
        private readonly Ixvera.Proglibs.Ipc2.ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// The connection's id for the "cosi" module, looked up once in the constructor and written
        /// right after the stub id in every request, including the remove-reference message.
        /// </summary>
        private byte mModuleId;
        /// <summary>
        /// Identifies the remote stub: it is the first field of every request, and the key under
        /// which ReleaseReferences removes this proxy from the connection handler.
        /// </summary>
        public int StubId { get; private set; }

        /// <summary>
        /// Starts at 1 for the reference held on creation. ReleaseReferences sends the current
        /// value so the stub can subtract it in one step; for example, two IncreaseReferenceCount
        /// calls give 3, and one remove-reference message then carries amount 3.
        /// </summary>
        private int mReferenceCount = 1;

        internal ProxySettingsProxy(int stubId, Ixvera.Proglibs.Ipc2.ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("cosi");
        }

        // Allow finalization of the proxy to generate remote terminate calls,
        // except if we already know that no such call is necessary (this, greatly,
        // reduces the risk of an exception being thrown in a Finalizer thread). If a
        // terminate call is needed at finalization, this situation is detectable in
        // the stub side by way of a remote exception being thrown, which will be the
        // result of the stub not being able to find the stub in its map.
        // Additionally, this will be an exception thrown in the IpcSender thread,
        // which in turn means it will not take down the complete domain.
        ~ProxySettingsProxy()
        {
            // Anything thrown by Send or RemoveProxy is swallowed here, because an exception
            // escaping a finalizer would terminate the process.
            try
            {
                if (!mDisposed)
                {
                    ReleaseReferences();
                }
            }
            catch (Exception)
            {
                // We catch everything to make sure we don't get an exception in the finalizer thread..                
            }                
        }

        public void ReleaseReferences()
        {
            // Set before any I/O so that, even if Send throws, a later finalization does not
            // attempt the release a second time.
            mDisposed = true;
            // When the connection is down no message is sent, and only the local proxy entry is
            // removed below.
            if (mConnectionHandler.IsConnected)
            {
                // Sized for the header plus one int amount. The fields are encoded in the fixed
                // order the stub's Receive reads them: stub id, module id byte, function id, then
                // the reference count.
                ByteStream _toSend_ =
                    mConnectionHandler.Allocate(FunctionBeginMarshaller.SizeOf
                    (0, 0) + IntMarshaller.SizeOf(mReferenceCount));
                IntMarshaller.Encode(_toSend_.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(_toSend_.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(_toSend_.Writer, (int)FunctionID.PROXYSETTINGS__REMOVE_REF, mConnectionHandler);
                IntMarshaller.Encode(_toSend_.Writer, mReferenceCount, mConnectionHandler);
                ByteStream _recv_ = mConnectionHandler.Send(_toSend_, true);
                mConnectionHandler.Free(_recv_);
            }
            // Runs whether or not a message was sent, so a proxy on a dropped connection still
            // leaves the handler's proxy map.
            mConnectionHandler.RemoveProxy(StubId);
        }

        //
        // Interface implementation
        //
        public void IncreaseReferenceCount()
        {
            // Locks on the proxy instance so that concurrent increments are not lost;
            // ReleaseReferences reads the count without taking this lock.
            lock (this)
            {
                mReferenceCount++;
            }
        }

        /// <summary>
        /// Sets the pattern every getter below follows: encode the header with this method's
        /// function id, send, decode the single return value, free the reply, then keep this object
        /// reachable until the call is complete.
        /// </summary>
        public bool IsProxyEnabled() {

            // No arguments are sent, so the request size is only the function header.
            int _messageSize_ = FunctionBeginMarshaller.SizeOf(0, 0);

            ByteStream _toSend_ = mConnectionHandler.Allocate(_messageSize_);
            IntMarshaller.Encode(_toSend_.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(_toSend_.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(_toSend_.Writer, (int)FunctionID.PROXYSETTINGS_IS_PROXY_ENABLED, mConnectionHandler);
            // The assert's message states that a null reply means the connection was lost during
            // the call, which leaves nothing to decode.
            ByteStream _recv_ = mConnectionHandler.Send(_toSend_, true);
            Dus.Assert(_recv_ != null, "The connection was lost unexpectedly during method call but 'ProxySettings.IsProxyEnabled' has a return value or out params!");
            // The value is decoded before the reply stream is handed to Free, since the buffer
            // must not be read after that.
            bool _returnValue_ = BoolMarshaller.Decode(_recv_.Reader, mConnectionHandler);

            mConnectionHandler.Free(_recv_);

            // Keeps the proxy reachable until the reply has been read. Without it, the GC could
            // finalize the proxy during Send once this is no longer referenced, and the finalizer
            // would send a remove-reference for the stub while the call is still in flight.
            System.GC.KeepAlive(this);

            return _returnValue_;
        }
        
        public ProxyTypes GetProxyType() {

            int _messageSize_ = FunctionBeginMarshaller.SizeOf(0, 0);

            ByteStream _toSend_ = mConnectionHandler.Allocate(_messageSize_);
            IntMarshaller.Encode(_toSend_.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(_toSend_.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(_toSend_.Writer, (int)FunctionID.PROXYSETTINGS_GET_PROXY_TYPE, mConnectionHandler);
            ByteStream _recv_ = mConnectionHandler.Send(_toSend_, true);
            Dus.Assert(_recv_ != null, "The connection was lost unexpectedly during method call but 'ProxySettings.GetProxyType' has a return value or out params!");
            // ProxyTypes has its own marshaller, so the stub must encode the value with
            // ProxyTypesMarshaller for this decode to match.
            ProxyTypes _returnValue_ = ProxyTypesMarshaller.Decode(_recv_.Reader, mConnectionHandler);

            mConnectionHandler.Free(_recv_);

            System.GC.KeepAlive(this);

            return _returnValue_;
        }
        
        public string GetProxyName() {

            int _messageSize_ = FunctionBeginMarshaller.SizeOf(0, 0);

            ByteStream _toSend_ = mConnectionHandler.Allocate(_messageSize_);
            IntMarshaller.Encode(_toSend_.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(_toSend_.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(_toSend_.Writer, (int)FunctionID.PROXYSETTINGS_GET_PROXY_NAME, mConnectionHandler);
            ByteStream _recv_ = mConnectionHandler.Send(_toSend_, true);
            Dus.Assert(_recv_ != null, "The connection was lost unexpectedly during method call but 'ProxySettings.GetProxyName' has a return value or out params!");
            // Decoded with StringMarshaller; the stub sizes and encodes the reply with the same
            // marshaller.
            string _returnValue_ = StringMarshaller.Decode(_recv_.Reader, mConnectionHandler);

            mConnectionHandler.Free(_recv_);

            System.GC.KeepAlive(this);

            return _returnValue_;
        }
        
        public int GetProxyHttpPort() {

            int _messageSize_ = FunctionBeginMarshaller.SizeOf(0, 0);

            ByteStream _toSend_ = mConnectionHandler.Allocate(_messageSize_);
            IntMarshaller.Encode(_toSend_.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(_toSend_.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(_toSend_.Writer, (int)FunctionID.PROXYSETTINGS_GET_PROXY_HTTP_PORT, mConnectionHandler);
            ByteStream _recv_ = mConnectionHandler.Send(_toSend_, true);
            Dus.Assert(_recv_ != null, "The connection was lost unexpectedly during method call but 'ProxySettings.GetProxyHttpPort' has a return value or out params!");
            // The port is returned exactly as decoded, with no range check on this side.
            int _returnValue_ = IntMarshaller.Decode(_recv_.Reader, mConnectionHandler);

            mConnectionHandler.Free(_recv_);

            System.GC.KeepAlive(this);

            return _returnValue_;
        }
        
        public bool IsSecuredProxyEnabled() {

            int _messageSize_ = FunctionBeginMarshaller.SizeOf(0, 0);

            ByteStream _toSend_ = mConnectionHandler.Allocate(_messageSize_);
            IntMarshaller.Encode(_toSend_.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(_toSend_.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(_toSend_.Writer, (int)FunctionID.PROXYSETTINGS_IS_SECURED_PROXY_ENABLED, mConnectionHandler);
            ByteStream _recv_ = mConnectionHandler.Send(_toSend_, true);
            Dus.Assert(_recv_ != null, "The connection was lost unexpectedly during method call but 'ProxySettings.IsSecuredProxyEnabled' has a return value or out params!");
            bool _returnValue_ = BoolMarshaller.Decode(_recv_.Reader, mConnectionHandler);

            mConnectionHandler.Free(_recv_);

            System.GC.KeepAlive(this);

            return _returnValue_;
        }
        
        public string GetSecuredProxyName() {

            int _messageSize_ = FunctionBeginMarshaller.SizeOf(0, 0);

            ByteStream _toSend_ = mConnectionHandler.Allocate(_messageSize_);
            IntMarshaller.Encode(_toSend_.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(_toSend_.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(_toSend_.Writer, (int)FunctionID.PROXYSETTINGS_GET_SECURED_PROXY_NAME, mConnectionHandler);
            ByteStream _recv_ = mConnectionHandler.Send(_toSend_, true);
            Dus.Assert(_recv_ != null, "The connection was lost unexpectedly during method call but 'ProxySettings.GetSecuredProxyName' has a return value or out params!");
            string _returnValue_ = StringMarshaller.Decode(_recv_.Reader, mConnectionHandler);

            mConnectionHandler.Free(_recv_);

            System.GC.KeepAlive(this);

            return _returnValue_;
        }
        
        public int GetSecuredProxyPort() {

            int _messageSize_ = FunctionBeginMarshaller.SizeOf(0, 0);

            ByteStream _toSend_ = mConnectionHandler.Allocate(_messageSize_);
            IntMarshaller.Encode(_toSend_.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(_toSend_.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(_toSend_.Writer, (int)FunctionID.PROXYSETTINGS_GET_SECURED_PROXY_PORT, mConnectionHandler);
            ByteStream _recv_ = mConnectionHandler.Send(_toSend_, true);
            Dus.Assert(_recv_ != null, "The connection was lost unexpectedly during method call but 'ProxySettings.GetSecuredProxyPort' has a return value or out params!");
            int _returnValue_ = IntMarshaller.Decode(_recv_.Reader, mConnectionHandler);

            mConnectionHandler.Free(_recv_);

            System.GC.KeepAlive(this);

            return _returnValue_;
        }
        
        public bool IsProxyAuthorized() {

            int _messageSize_ = FunctionBeginMarshaller.SizeOf(0, 0);

            ByteStream _toSend_ = mConnectionHandler.Allocate(_messageSize_);
            IntMarshaller.Encode(_toSend_.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(_toSend_.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(_toSend_.Writer, (int)FunctionID.PROXYSETTINGS_IS_PROXY_AUTHORIZED, mConnectionHandler);
            ByteStream _recv_ = mConnectionHandler.Send(_toSend_, true);
            Dus.Assert(_recv_ != null, "The connection was lost unexpectedly during method call but 'ProxySettings.IsProxyAuthorized' has a return value or out params!");
            bool _returnValue_ = BoolMarshaller.Decode(_recv_.Reader, mConnectionHandler);

            mConnectionHandler.Free(_recv_);

            System.GC.KeepAlive(this);

            return _returnValue_;
        }
        
        public ProxyAuthTypes GetProxyAuthType() {

            int _messageSize_ = FunctionBeginMarshaller.SizeOf(0, 0);

            ByteStream _toSend_ = mConnectionHandler.Allocate(_messageSize_);
            IntMarshaller.Encode(_toSend_.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(_toSend_.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(_toSend_.Writer, (int)FunctionID.PROXYSETTINGS_GET_PROXY_AUTH_TYPE, mConnectionHandler);
            ByteStream _recv_ = mConnectionHandler.Send(_toSend_, true);
            Dus.Assert(_recv_ != null, "The connection was lost unexpectedly during method call but 'ProxySettings.GetProxyAuthType' has a return value or out params!");
            // Decoded with ProxyAuthTypesMarshaller, matching the encoder the stub uses for this
            // function id.
            ProxyAuthTypes _returnValue_ = ProxyAuthTypesMarshaller.Decode(_recv_.Reader, mConnectionHandler);

            mConnectionHandler.Free(_recv_);

            System.GC.KeepAlive(this);

            return _returnValue_;
        }
        
        public string GetProxyAuthUser() {

            int _messageSize_ = FunctionBeginMarshaller.SizeOf(0, 0);

            ByteStream _toSend_ = mConnectionHandler.Allocate(_messageSize_);
            IntMarshaller.Encode(_toSend_.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(_toSend_.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(_toSend_.Writer, (int)FunctionID.PROXYSETTINGS_GET_PROXY_AUTH_USER, mConnectionHandler);
            ByteStream _recv_ = mConnectionHandler.Send(_toSend_, true);
            Dus.Assert(_recv_ != null, "The connection was lost unexpectedly during method call but 'ProxySettings.GetProxyAuthUser' has a return value or out params!");
            string _returnValue_ = StringMarshaller.Decode(_recv_.Reader, mConnectionHandler);

            mConnectionHandler.Free(_recv_);

            System.GC.KeepAlive(this);

            return _returnValue_;
        }
        
        public string GetProxyAuthPwd() {

            int _messageSize_ = FunctionBeginMarshaller.SizeOf(0, 0);

            ByteStream _toSend_ = mConnectionHandler.Allocate(_messageSize_);
            IntMarshaller.Encode(_toSend_.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(_toSend_.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(_toSend_.Writer, (int)FunctionID.PROXYSETTINGS_GET_PROXY_AUTH_PWD, mConnectionHandler);
            // This is the only call here that passes false to Send; every other call passes true.
            // On the stub side, LogCall likewise returns false only for this function id.
            ByteStream _recv_ = mConnectionHandler.Send(_toSend_, false);
            Dus.Assert(_recv_ != null, "The connection was lost unexpectedly during method call but 'ProxySettings.GetProxyAuthPwd' has a return value or out params!");
            string _returnValue_ = StringMarshaller.Decode(_recv_.Reader, mConnectionHandler);

            mConnectionHandler.Free(_recv_);

            System.GC.KeepAlive(this);

            return _returnValue_;
        }
        
        public string GetProxyAuthDomain() {

            int _messageSize_ = FunctionBeginMarshaller.SizeOf(0, 0);

            ByteStream _toSend_ = mConnectionHandler.Allocate(_messageSize_);
            IntMarshaller.Encode(_toSend_.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(_toSend_.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(_toSend_.Writer, (int)FunctionID.PROXYSETTINGS_GET_PROXY_AUTH_DOMAIN, mConnectionHandler);
            ByteStream _recv_ = mConnectionHandler.Send(_toSend_, true);
            Dus.Assert(_recv_ != null, "The connection was lost unexpectedly during method call but 'ProxySettings.GetProxyAuthDomain' has a return value or out params!");
            string _returnValue_ = StringMarshaller.Decode(_recv_.Reader, mConnectionHandler);

            mConnectionHandler.Free(_recv_);

            // KeepAlive sits after Free, so the object stays reachable through the whole send,
            // decode and release of the reply.
            System.GC.KeepAlive(this);

            return _returnValue_;
        }
        
    }
}
