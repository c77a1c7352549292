/*
 * Receives IPSec notification requests on the stub side and replays them on the local
 * IIPsecNotifications instance. Receive decodes the module byte and the function id, then the
 * arguments in the order the proxy wrote them. It frees the request buffer, calls the instance and
 * returns an empty reply. A REMOVE_REF message carries the proxy's accumulated reference count,
 * which goes through the connection handler to lower this stub's own count.
 */
using System;
using System.Collections.Generic;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
    /// <summary>
    /// Callbacks on IPSec component events.
    ///
    /// IPSec Component:
    ///
    /// This component is responsible for creating and removing IPSec rules at the OS kernel level.
    /// 
    /// State Transitions:
    ///	 *  COMP_IPSEC_STARTING  ------->  COMP_IPSEC_RUNNING_NORMAL   (IPSec rules creation success)
    ///	 *  COMP_IPSEC_STARTING  ------->  COMP_IPSEC_RUNNING_DEGRADED (IPSec rules creation failure)
    ///	 *  COMP_IPSEC_STARTING  ------->  COMP_IPSEC_STOPPING_FAILED  (IPSec rules creation caused irrecoverable error)
    /// 
    /// COMP_IPSEC_RUNNING_DEGRADED ------>  COMP_IPSEC_RUNNING_NORMAL  (IPSec rules have been cleaned, next attempt succeeded)
    /// 
    /// COMP_IPSEC_STOPPING_NORMAL  ------>  COMP_IPSEC_STOPPING_FAILED (unable to remove IPSec rules)
    ///    COMP_IPSEC_STOPPING_NORMAL  ------> COMP_IPSEC_IDLE 
    ///    COMP_IPSEC_STOPPING_FAILED  ------> COMP_IPSEC_IDLE 
    /// </summary>
    internal class IPsecNotificationsStub : IStub
    {
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;

        internal IPsecNotificationsStub(object key, int id, ConnectionHandler ch,
            IInterfaceBrokers brokers,
            IIPsecNotifications instance)
        {
            mModuleId = ch.GetModuleId("cosi");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        /// <summary>
        /// Local implementation that every decoded call is forwarded to.
        /// </summary>
        internal IIPsecNotifications Instance { get; }

        public int Id { get; }

        /// <summary>
        /// Key given by the connection handler when it created the stub.
        /// </summary>
        public object Key { get; }

        /// <summary>
        /// Returns true for any method id, so calls to every method are reported as loggable.
        /// </summary>
        public bool LogCall(int methodId)
        {
            return true;
        }

        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream toSend = null;
            // Decoding starts at the module byte, since the stub id the proxy writes ahead of it
            // is not read here. The module byte is read to reach the function id that selects the
            // case.
            byte moduleId = ByteMarshaller.Decode (data.Reader, ch);
            int entityMethodId = IntMarshaller.Decode (data.Reader, ch);
            FunctionID methodId = (FunctionID)entityMethodId;
            switch(methodId)
            { 
                // Carries the count the proxy accumulated. Here the request is freed only after
                // that count has been read from it.
                case FunctionID.IPSECNOTIFICATIONS__REMOVE_REF:
                {
                    int referenceCount = IntMarshaller.Decode (data.Reader, ch);
                    DecreaseReferenceCountLocked (referenceCount);
                    // An empty reply is still returned, so the proxy's waiting Send completes.
                    toSend = ch.Allocate(0);
                    ch.Free(data);
                    break;
                }
                case FunctionID.IPSECNOTIFICATIONS_RULES_ADDED:
                {
                    List<IPsecRule> addedRules = IPsecRuleListMarshaller.Decode(data.Reader, ch, mBrokers);
                    // The request buffer is freed as soon as the arguments are decoded, before the
                    // instance call runs.
                    ch.Free(data);
                    Instance.RulesAdded(addedRules);
                    int toSendLength = 0;
                    toSend = ch.Allocate(toSendLength);
                    break;
                }
                case FunctionID.IPSECNOTIFICATIONS_RULE_CHANGED:
                {
                    IPsecRule changedRule = IPsecRuleMarshaller.Decode(data.Reader, ch, mBrokers);
                    ch.Free(data);
                    Instance.RuleChanged(changedRule);
                    int toSendLength = 0;
                    toSend = ch.Allocate(toSendLength);
                    break;
                }
                case FunctionID.IPSECNOTIFICATIONS_RULES_REMOVED:
                {
                    // The ids are decoded into a new list that is handed straight to the instance.
                    List<Int32> ids = IntegerListMarshaller.Decode(data.Reader, ch, mBrokers);
                    ch.Free(data);
                    Instance.RulesRemoved(ids);
                    int toSendLength = 0;
                    toSend = ch.Allocate(toSendLength);
                    break;
                }
                case FunctionID.IPSECNOTIFICATIONS_STATE_CHANGED:
                {
                    bool active = BoolMarshaller.Decode(data.Reader, ch);
                    ch.Free(data);
                    Instance.StateChanged(active);
                    // Void callbacks return a zero-length reply that serves only as the completion
                    // signal.
                    int toSendLength = 0;
                    toSend = ch.Allocate(toSendLength);
                    break;
                }
                // Any unrecognised function id is fatal, and toSend stays null.
                default:
                    Dus.Fatal("Unsupported method: " + entityMethodId);
                    break;
            }
            return toSend;
        }

        /// <summary>
        /// Adds one for each further handout of this stub.
        /// </summary>
        public void IncreaseReferenceCount()
        {
            mReferenceCount++;
        }
        /// <summary>
        /// Returns the new count. For example, a count of 3 minus an amount of 3 gives 0. The
        /// assertion catches a release larger than the count.
        /// </summary>
        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;
            Dus.Assert (mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }

        /// <summary>
        /// Routes the decrease through the connection handler, together with the interface type,
        /// instead of changing the count directly.
        /// </summary>
        private void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IIPsecNotifications));
        }
        /// <summary>
        /// Starts at 1 for the reference made when the stub is created.
        /// </summary>
        private int mReferenceCount = 1;
    }
}
