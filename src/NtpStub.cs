/*
 * Receives NTP configuration requests on the stub side and executes them on the local INtp
 * instance. Receive reads the module byte and function id, then decodes any arguments and frees
 * the request buffer. It calls the instance and builds a reply sized to the encoded results, which
 * is empty for setters. REMOVE_REF requests lower this stub's reference count through the
 * connection handler by the count the proxy accumulated.
 */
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
    internal class NtpStub : IStub
    {
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;

        internal NtpStub(object key, int id, ConnectionHandler ch,
            IInterfaceBrokers brokers,
            INtp instance)
        {
            mModuleId = ch.GetModuleId("cosi");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        /// <summary>
        /// Local implementation that receives every decoded call.
        /// </summary>
        internal INtp Instance { get; }

        public int Id { get; }

        public object Key { get; }

        /// <summary>
        /// Any method id is reported as loggable.
        /// </summary>
        public bool LogCall(int methodId)
        {
            return true;
        }

        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream toSend = null;
            // Decoding begins at the module byte, because the stub id the proxy writes first is
            // not read here. The module byte is read to reach the function id.
            byte moduleId = ByteMarshaller.Decode (data.Reader, ch);
            int entityMethodId = IntMarshaller.Decode (data.Reader, ch);
            FunctionID methodId = (FunctionID)entityMethodId;
            switch(methodId)
            { 
                // The proxy's accumulated count follows the function id. The request is freed only
                // after the count is read.
                case FunctionID.NTP__REMOVE_REF:
                {
                    int referenceCount = IntMarshaller.Decode (data.Reader, ch);
                    DecreaseReferenceCountLocked (referenceCount);
                    // An empty reply lets the proxy's waiting Send return.
                    toSend = ch.Allocate(0);
                    ch.Free(data);
                    break;
                }
                case FunctionID.NTP_SET_SERVER_NAME:
                {
                    String servername = StringMarshaller.Decode(data.Reader, ch);
                    // Freed right after decoding, before the instance call.
                    ch.Free(data);
                    Instance.SetServerName(servername);
                    int toSendLength = 0;
                    toSend = ch.Allocate(toSendLength);
                    break;
                }
                case FunctionID.NTP_GET_SERVER_NAME:
                {
                    // Getters carry no arguments, so the request is freed before the call.
                    ch.Free(data);
                    String _returnValue_result1 = Instance.GetServerName();
                    int toSendLength = 0;
                    // The reply buffer is sized from the result, so it fits exactly the encoded
                    // string.
                    toSendLength += StringMarshaller.SizeOf(_returnValue_result1);
                    toSend = ch.Allocate(toSendLength);
                    StringMarshaller.Encode(toSend.Writer, _returnValue_result1, ch);
                    break;
                }
                case FunctionID.NTP_SET_ENABLED:
                {
                    bool enable = BoolMarshaller.Decode(data.Reader, ch);
                    ch.Free(data);
                    Instance.SetEnabled(enable);
                    int toSendLength = 0;
                    toSend = ch.Allocate(toSendLength);
                    break;
                }
                case FunctionID.NTP_GET_ENABLED:
                {
                    ch.Free(data);
                    bool _returnValue_result2 = Instance.GetEnabled();
                    int toSendLength = 0;
                    toSendLength += BoolMarshaller.SizeOf(_returnValue_result2);
                    toSend = ch.Allocate(toSendLength);
                    // The encoded flag is the only content of this reply.
                    BoolMarshaller.Encode(toSend.Writer, _returnValue_result2, ch);
                    break;
                }
                case FunctionID.NTP_VALIDATE_SERVER:
                {
                    String serverName = StringMarshaller.Decode(data.Reader, ch);
                    ch.Free(data);
                    String resultMsg;
                    // The out value is filled by the instance and then sent back along with the
                    // return value.
                    bool _returnValue_result3 = Instance.ValidateServer(serverName, out resultMsg);
                    int toSendLength = 0;
                    toSendLength += BoolMarshaller.SizeOf(_returnValue_result3);
                    // Total reply size is the encoded bool plus the encoded message.
                    toSendLength += StringMarshaller.SizeOf(resultMsg);
                    toSend = ch.Allocate(toSendLength);
                    // The bool is written before the string, the order the proxy decodes them in.
                    BoolMarshaller.Encode(toSend.Writer, _returnValue_result3, ch);
                    StringMarshaller.Encode(toSend.Writer, resultMsg, ch);
                    break;
                }
                // Any unknown function id is fatal, and toSend stays null.
                default:
                    Dus.Fatal("Unsupported method: " + entityMethodId);
                    break;
            }
            return toSend;
        }

        public void IncreaseReferenceCount()
        {
            mReferenceCount++;
        }
        /// <summary>
        /// Returns the new count. For example, 2 minus 2 gives 0. The assertion rejects a decrease
        /// below zero.
        /// </summary>
        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;
            Dus.Assert (mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }

        /// <summary>
        /// Goes through the connection handler, together with the interface type, rather than
        /// changing the count directly.
        /// </summary>
        private void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(INtp));
        }
        /// <summary>
        /// Starts at 1 for the reference made when the stub is created.
        /// </summary>
        private int mReferenceCount = 1;
    }
}
