using System;
using System.Runtime.InteropServices;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
    /// <summary>
    /// Network Time Protocol API.
    /// 
    /// In addition to those parameters defined in "IOsMinimalConfig" and 
    /// "IOsNetConfig", Ntp configuration on a PRO 9500 has 
    /// the following parameters:
    /// 
    /// 1. NTP Server Name
    ///
    /// 2. Enable NTP Time Synchronization
    ///      Default Enabled
    ///
    /// State Transitions:
    ///  *  COMP_NTP_STARTING  ------->  COMP_NTP_RUNNING_NO_SYNC   (NTP started but is not yet synchronized)
    ///  *  COMP_NTP_STARTING  ------->  COMP_NTP_RUNNING_SYNC     (NTP started and is synchronized)
    ///
    /// COMP_NTP_RUNNING_NO_SYNC  ------>  COMP_NTP_RUNNING_SYNC    (NTP has synchronized with a time server)
    /// COMP_NTP_RUNNING_SYNC  ------>  COMP_NTP_RUNNING_NO_SYNC    (NTP has lost synchronization with its time source)
    /// COMP_NTP_RUNNING_SYNC  ------>  COMP_NTP_RUNNING_SELF_REF   (NTP has reached its maximum self-referenced lifetime and 
    ///                                                              has replaced its time with its running clock. It will lose
    ///                                                              its self-referenced state after the system clock is changed.)
    ///    COMP_NTP_STOPPING_NORMAL  ------> COMP_NTP_STOPPING_FAILED
    ///                                 OR -> COMP_NTP_IDLE 
    ///    COMP_NTP_STOPPING_FAILED  ------> COMP_NTP_IDLE  
    /// </summary>
    internal class NtpProxy : INtp, IProxy
    {
        /// <summary>
        /// Set at the start of release, so the finalizer does not repeat it.
        /// </summary>
        private bool mDisposed = false;
        private ConnectionHandler mConnectionHandler = null;
        private readonly IInterfaceBrokers mBrokers = null;
        /// <summary>
        /// Module id for "cosi", fetched once and written into every request.
        /// </summary>
        private byte mModuleId;

        public int StubId { get; }

        /// <summary>
        /// Starts at 1 for the reference made at creation, and rises by one per
        /// IncreaseReferenceCount.
        /// </summary>
        private int mReferenceCount = 1;
        
        internal NtpProxy(int stubId, ConnectionHandler connectionHandler,
            IInterfaceBrokers brokers
        )
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("cosi");
        }

        /// <summary>
        /// Releases the remote references only if ReleaseReferences was never called. Exceptions
        /// are swallowed, because one escaping a finalizer would end the process.
        /// </summary>
        ~NtpProxy()
        {
            try 
            {
                if (!mDisposed)
                {
                    ReleaseReferences();
                }
            }
            catch (Exception)
            {
            }
        }
        
        public void ReleaseReferences()
        {
            // Marked first, so a later finalizer run skips the release.
            mDisposed = true;
            // When disconnected, no message is sent, but the proxy is still unregistered below.
            if (mConnectionHandler.IsConnected)
            {
                int functionId = (int)FunctionID.NTP__REMOVE_REF;
                // 13 bytes: stub id (4), module byte (1), function id (4) and the count (4).
                ByteStream toSend = mConnectionHandler.Allocate(4+1+4+4);
                IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(toSend.Writer, functionId, mConnectionHandler);
                // Sends the whole accumulated count. For example, a count of 2 lowers the stub's
                // count by 2 in one step.
                IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);
                
                ByteStream reply = mConnectionHandler.Send(toSend, true);

                mConnectionHandler.Free(reply);
            }
            mConnectionHandler.RemoveProxy(StubId);
        }
        public void IncreaseReferenceCount()
        {
            // Locked so concurrent increments are not lost.
            lock (this)
            {
                mReferenceCount++;
            }
        }
        public void SetServerName(String servername) { 
            int functionId = (int)FunctionID.NTP_SET_SERVER_NAME;
            // Starts from the 9-byte header and adds the encoded size of the string argument.
            int neededLength = 4+1+4;
            neededLength += StringMarshaller.SizeOf(servername);
            ByteStream toSend = mConnectionHandler.Allocate(neededLength);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, functionId, mConnectionHandler);
            StringMarshaller.Encode(toSend.Writer, servername, mConnectionHandler);
            
            ByteStream reply = mConnectionHandler.Send(toSend, true);
            mConnectionHandler.Free(reply);
            // Keeps the proxy alive until the send completes, so finalization cannot release it
            // during the call.
            System.GC.KeepAlive(this);
        }
        public String GetServerName() { 
            int functionId = (int)FunctionID.NTP_GET_SERVER_NAME;
            // There are no arguments, so the request is just the 9-byte header.
            int neededLength = 4+1+4;
            ByteStream toSend = mConnectionHandler.Allocate(neededLength);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, functionId, mConnectionHandler);
            
            ByteStream reply = mConnectionHandler.Send(toSend, true);
            // A null reply means the connection dropped. The assertion fires because no result
            // would be available to decode.
            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'Ntp.GetServerName' has a return value or out params!");
            // The result is decoded before the reply buffer is freed.
            String returnValue = StringMarshaller.Decode(reply.Reader, mConnectionHandler);
            mConnectionHandler.Free(reply);
            System.GC.KeepAlive(this);
            return returnValue;
        }
        public void SetEnabled(bool enable) { 
            int functionId = (int)FunctionID.NTP_SET_ENABLED;
            int neededLength = 4+1+4;
            neededLength += BoolMarshaller.SizeOf(enable);
            ByteStream toSend = mConnectionHandler.Allocate(neededLength);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, functionId, mConnectionHandler);
            BoolMarshaller.Encode(toSend.Writer, enable, mConnectionHandler);
            
            ByteStream reply = mConnectionHandler.Send(toSend, true);
            mConnectionHandler.Free(reply);
            System.GC.KeepAlive(this);
        }
        public bool GetEnabled() { 
            int functionId = (int)FunctionID.NTP_GET_ENABLED;
            int neededLength = 4+1+4;
            ByteStream toSend = mConnectionHandler.Allocate(neededLength);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, functionId, mConnectionHandler);
            
            ByteStream reply = mConnectionHandler.Send(toSend, true);
            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'Ntp.GetEnabled' has a return value or out params!");
            // Decodes the flag from the reply the stub filled with BoolMarshaller.
            bool returnValue = BoolMarshaller.Decode(reply.Reader, mConnectionHandler);
            mConnectionHandler.Free(reply);
            System.GC.KeepAlive(this);
            return returnValue;
        }
        /// <summary>
        /// Both the bool result and the out message come back in a single reply.
        /// </summary>
        public bool ValidateServer(String serverName, out String resultMsg) { 
            int functionId = (int)FunctionID.NTP_VALIDATE_SERVER;
            int neededLength = 4+1+4;
            neededLength += StringMarshaller.SizeOf(serverName);
            ByteStream toSend = mConnectionHandler.Allocate(neededLength);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, functionId, mConnectionHandler);
            StringMarshaller.Encode(toSend.Writer, serverName, mConnectionHandler);
            
            ByteStream reply = mConnectionHandler.Send(toSend, true);
            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'Ntp.ValidateServer' has a return value or out params!");
            // The reply holds the bool first and then the string, matching the stub's encoding
            // order; reversing either side would misread the data.
            bool returnValue = BoolMarshaller.Decode(reply.Reader, mConnectionHandler);
            resultMsg = StringMarshaller.Decode(reply.Reader, mConnectionHandler);
            mConnectionHandler.Free(reply);
            // The reply is freed only after both values are read.
            System.GC.KeepAlive(this);
            return returnValue;
        }
    }
}
