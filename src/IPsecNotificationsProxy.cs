/*
 * Forwards IPSec notification callbacks over the IPC connection to a remote stub. Each callback
 * builds a request in a fixed order: the stub id, then the module id, then the function id, then
 * the encoded arguments. It sends the request, waits for the empty reply and frees it. The proxy
 * keeps a local count of how often it was handed out. It returns that whole count in one
 * REMOVE_REF message, either when released explicitly or when finalized, and then unregisters
 * itself from the connection.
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
    internal class IPsecNotificationsProxy : IIPsecNotifications, IProxy
    {
        /// <summary>
        /// Set once release starts, so the finalizer skips a second REMOVE_REF after an explicit
        /// ReleaseReferences call.
        /// </summary>
        private bool mDisposed = false;
        private ConnectionHandler mConnectionHandler = null;
        private readonly IInterfaceBrokers mBrokers = null;
        /// <summary>
        /// Module id for "cosi", looked up once in the constructor and written into every request
        /// header.
        /// </summary>
        private byte mModuleId;

        public int StubId { get; }

        /// <summary>
        /// Starts at 1 for the reference held at creation. Each IncreaseReferenceCount adds one,
        /// and the whole total is handed back to the stub in REMOVE_REF.
        /// </summary>
        private int mReferenceCount = 1;
        
        internal IPsecNotificationsProxy(int stubId, ConnectionHandler connectionHandler,
            IInterfaceBrokers brokers
        )
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("cosi");
        }

        /// <summary>
        /// Finalizer path: releases the remote references only if no explicit release happened
        /// first. Any exception is swallowed, because an exception escaping a finalizer would end
        /// the process.
        /// </summary>
        ~IPsecNotificationsProxy()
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
            // Marked before anything else, so a later finalizer run does not send the release a
            // second time.
            mDisposed = true;
            // With no connection the message is skipped, but the proxy is still removed from the
            // connection's proxy table below.
            if (mConnectionHandler.IsConnected)
            {
                int functionId = (int)FunctionID.IPSECNOTIFICATIONS__REMOVE_REF;
                // The buffer holds 4+1+4+4 = 13 bytes: stub id, module byte, function id and the
                // reference count.
                ByteStream toSend = mConnectionHandler.Allocate(4+1+4+4);
                IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(toSend.Writer, functionId, mConnectionHandler);
                // Sends the accumulated total in one message. For example, a proxy handed out
                // three times sends 3, and the stub subtracts 3 at once.
                IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);
                
                ByteStream reply = mConnectionHandler.Send(toSend, true);

                mConnectionHandler.Free(reply);
            }
            mConnectionHandler.RemoveProxy(StubId);
        }
        public void IncreaseReferenceCount()
        {
            // Locked so that increments made on different threads are not lost.
            lock (this)
            {
                mReferenceCount++;
            }
        }
        public void RulesAdded(List<IPsecRule> addedRules) { 
            int functionId = (int)FunctionID.IPSECNOTIFICATIONS_RULES_ADDED;
            // The header is 9 bytes (stub id, module byte, function id). The argument size is
            // added so one buffer fits the whole request.
            int neededLength = 4+1+4;
            neededLength += IPsecRuleListMarshaller.SizeOf(addedRules);
            ByteStream toSend = mConnectionHandler.Allocate(neededLength);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, functionId, mConnectionHandler);
            // The arguments follow the header in the order the stub's Receive decodes them: module
            // id, function id, then the rule list.
            IPsecRuleListMarshaller.Encode(toSend.Writer, addedRules, mConnectionHandler, mBrokers);
            
            // Blocks for the stub's reply even though the reply is empty, so the remote callback
            // has finished before this method returns.
            ByteStream reply = mConnectionHandler.Send(toSend, true);
            mConnectionHandler.Free(reply);
            // Keeps the proxy reachable until the send is done, so the finalizer cannot run
            // ReleaseReferences while the call is still in flight.
            System.GC.KeepAlive(this);
        }
        public void RuleChanged(IPsecRule changedRule) { 
            int functionId = (int)FunctionID.IPSECNOTIFICATIONS_RULE_CHANGED;
            int neededLength = 4+1+4;
            neededLength += IPsecRuleMarshaller.SizeOf(changedRule);
            ByteStream toSend = mConnectionHandler.Allocate(neededLength);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, functionId, mConnectionHandler);
            IPsecRuleMarshaller.Encode(toSend.Writer, changedRule, mConnectionHandler, mBrokers);
            
            ByteStream reply = mConnectionHandler.Send(toSend, true);
            mConnectionHandler.Free(reply);
            System.GC.KeepAlive(this);
        }
        public void RulesRemoved(List<Int32> ids) { 
            int functionId = (int)FunctionID.IPSECNOTIFICATIONS_RULES_REMOVED;
            int neededLength = 4+1+4;
            // Removed rules travel as a list of integer ids rather than as full rule objects.
            neededLength += IntegerListMarshaller.SizeOf(ids);
            ByteStream toSend = mConnectionHandler.Allocate(neededLength);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, functionId, mConnectionHandler);
            IntegerListMarshaller.Encode(toSend.Writer, ids, mConnectionHandler, mBrokers);
            
            ByteStream reply = mConnectionHandler.Send(toSend, true);
            mConnectionHandler.Free(reply);
            System.GC.KeepAlive(this);
        }
        public void StateChanged(bool active) { 
            int functionId = (int)FunctionID.IPSECNOTIFICATIONS_STATE_CHANGED;
            int neededLength = 4+1+4;
            // Same layout as the other callbacks: the 9-byte header plus the encoded flag.
            neededLength += BoolMarshaller.SizeOf(active);
            ByteStream toSend = mConnectionHandler.Allocate(neededLength);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, functionId, mConnectionHandler);
            BoolMarshaller.Encode(toSend.Writer, active, mConnectionHandler);
            
            ByteStream reply = mConnectionHandler.Send(toSend, true);
            mConnectionHandler.Free(reply);
            System.GC.KeepAlive(this);
        }
    }
}
