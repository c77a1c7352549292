/*
 * Dispatches incoming calls to one local IIPsecConfigurator. Receive reads the method id, decodes
 * that method's arguments in the order they were written, frees the request stream, calls the
 * instance and builds the reply stream. Setters, subscription calls and rule operations reply with
 * an empty stream, getters reply with the encoded value, and remove-ref requests lower the stub's
 * reference count through the connection. Callback arguments arrive as ids, which the interface
 * marshallers turn into proxies or local instances depending on ch.IsServer.
 */
namespace Ixvera.IFace.Cosi
{
	using Ixvera.Proglibs.Ipc2;

	using Ixvera.Proglibs.Dus;

	using System.Collections.Generic;

	internal class IPsecConfiguratorStub : IStub
	{
		readonly byte mModuleId;
		readonly ConnectionHandler mConnection;
		readonly IInterfaceBrokers mBrokers;

		/// <summary>
		/// Starts at 1, and DecreaseReferenceCount asserts that it never goes below zero.
		/// </summary>
		int mReferenceCount = 1;

		internal IPsecConfiguratorStub(
			object key,
			int id,
			ConnectionHandler ch,
			IInterfaceBrokers brokers,
			IIPsecConfigurator instance)
		{
			mModuleId = ch.GetModuleId("cosi");

			Key = key;
			Id = id;

			mConnection = ch;
			mBrokers = brokers;
			Instance = instance;
		}

		internal IIPsecConfigurator Instance { get; }

		public int Id { get; }

		public object Key { get; }

		/// <summary>
		/// Every method id is reported as loggable.
		/// </summary>
		public bool LogCall(int methodId)
		{
			return true;
		}

		public ByteStream Receive(ByteStream data, ConnectionHandler ch)
		{
			ByteStream result = null;
			// The module byte is read and discarded so that the reader sits on the method id.
			ByteMarshaller.Decode(data.Reader, ch);
			int methodId = IntMarshaller.Decode(data.Reader, ch);
			FunctionID id = (FunctionID)methodId;
			// An id that matches no case goes to Dus.Fatal, with the raw number in the message.
			switch (id)
			{
				// The amount read after the method id is passed to the connection together with
				// the IIPsecConfigurator type, and the empty reply is allocated before the request
				// stream is freed.
				case FunctionID.IPSECCONFIGURATOR__REMOVE_REF:
					int amount = IntMarshaller.Decode(data.Reader, ch);
					DecreaseReferenceCountLocked(amount);
					result = ch.Allocate(0);
					ch.Free(data);
					break;
				// The identifier string comes before the notifications reference, so they must be
				// decoded in this order.
				case FunctionID.IPSECCONFIGURATOR_SUBSCRIBE:
					string identifier = StringMarshaller.Decode(data.Reader, ch);
					// The notifications object comes back as a proxy or as a local instance,
					// decided by IPsecNotificationsMarshaller from ch.IsServer.
					IIPsecNotifications iPsecNotifications = IPsecNotificationsMarshaller.Decode(data.Reader, ch, mBrokers);
					// Freeing happens only after the last argument has been read, because the
					// reader draws from this stream.
					ch.Free(data);
					this.Instance.Subscribe(identifier, iPsecNotifications);
					int sendSize_1 = 0;
					//no size needed
					result = ch.Allocate(sendSize_1);
					break;
				case FunctionID.IPSECCONFIGURATOR_UNSUBSCRIBE:
					// Unsubscribe carries only the notifications reference.
					IIPsecNotifications iPsecNotifications_1 = IPsecNotificationsMarshaller.Decode(data.Reader, ch, mBrokers);
					ch.Free(data);
					this.Instance.Unsubscribe(iPsecNotifications_1);
					int sendSize_2 = 0;
					//no size needed
					result = ch.Allocate(sendSize_2);
					break;
				// The reply stream carries nothing back, so the instance has only the decoded
				// replyHandler for answering.
				case FunctionID.IPSECCONFIGURATOR_ADD_RULE:
					IPsecRule rule = IPsecRuleMarshaller.Decode(data.Reader, ch, mBrokers);
					// The rule is decoded first and the reply handler second, matching their order
					// on the wire.
					IEditIPsecReplyHandler replyHandler = EditIPsecReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
					ch.Free(data);
					this.Instance.AddRule(rule, replyHandler);
					int sendSize_3 = 0;
					//no size needed
					result = ch.Allocate(sendSize_3);
					break;
				// Uses the same argument layout as ADD_RULE: a rule, then an edit reply handler.
				case FunctionID.IPSECCONFIGURATOR_UPDATE_RULE:
					IPsecRule rule_1 = IPsecRuleMarshaller.Decode(data.Reader, ch, mBrokers);
					IEditIPsecReplyHandler replyHandler_1 = EditIPsecReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
					ch.Free(data);
					this.Instance.UpdateRule(rule_1, replyHandler_1);
					int sendSize_4 = 0;
					//no size needed
					result = ch.Allocate(sendSize_4);
					break;
				// Rule ids arrive as an int list, and the answer path is a generic IReplyHandler
				// instead of the edit handler.
				case FunctionID.IPSECCONFIGURATOR_DELETE_RULES:
					List<int> rules = IntegerListMarshaller.Decode(data.Reader, ch, mBrokers);
					IReplyHandler replyHandler_2 = ReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
					ch.Free(data);
					this.Instance.DeleteRules(rules, replyHandler_2);
					int sendSize_5 = 0;
					//no size needed
					result = ch.Allocate(sendSize_5);
					break;
				// Validation answers through an IValidateIPsecReplyHandler rather than the edit
				// handler used by add and update.
				case FunctionID.IPSECCONFIGURATOR_VALIDATE:
					IPsecRule rule_2 = IPsecRuleMarshaller.Decode(data.Reader, ch, mBrokers);
					IValidateIPsecReplyHandler replyHandler_3 = ValidateIPsecReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
					ch.Free(data);
					this.Instance.Validate(rule_2, replyHandler_3);
					int sendSize_6 = 0;
					//no size needed
					result = ch.Allocate(sendSize_6);
					break;
				// Each setter decodes one value, frees the stream, applies the value and replies
				// with an empty stream.
				case FunctionID.IPSECCONFIGURATOR_SET_I_PSEC_ENABLED:
					bool enabled = BoolMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					this.Instance.SetIPsecEnabled(enabled);
					int sendSize_7 = 0;
					//no size needed
					result = ch.Allocate(sendSize_7);
					break;
				// Getters carry no arguments, so the request stream is freed before the instance
				// is queried.
				case FunctionID.IPSECCONFIGURATOR_GET_I_PSEC_ENABLED:
					ch.Free(data);
					bool result_8 = this.Instance.GetIPsecEnabled();
					int sendSize_8 = 0;
					// The reply is sized from the value before allocation so that the encoded
					// result fits the stream.
					sendSize_8 += BoolMarshaller.SizeOf(result_8);
					result = ch.Allocate(sendSize_8);
					BoolMarshaller.Encode(result.Writer, result_8, ch);
					break;
				case FunctionID.IPSECCONFIGURATOR_SET_HTTPS_EXEMPTION_ENABLED:
					bool enabled_1 = BoolMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					this.Instance.SetHttpsExemptionEnabled(enabled_1);
					int sendSize_9 = 0;
					//no size needed
					result = ch.Allocate(sendSize_9);
					break;
				case FunctionID.IPSECCONFIGURATOR_GET_HTTPS_EXEMPTION_ENABLED:
					ch.Free(data);
					bool result_10 = this.Instance.GetHttpsExemptionEnabled();
					int sendSize_10 = 0;
					sendSize_10 += BoolMarshaller.SizeOf(result_10);
					result = ch.Allocate(sendSize_10);
					BoolMarshaller.Encode(result.Writer, result_10, ch);
					break;
				case FunctionID.IPSECCONFIGURATOR_SET_NEIGHBOUR_DISCOVERY_EXEMPTION_ENABLED:
					bool enabled_2 = BoolMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					this.Instance.SetNeighbourDiscoveryExemptionEnabled(enabled_2);
					int sendSize_11 = 0;
					//no size needed
					result = ch.Allocate(sendSize_11);
					break;
				case FunctionID.IPSECCONFIGURATOR_GET_NEIGHBOUR_DISCOVERY_EXEMPTION_ENABLED:
					ch.Free(data);
					bool result_12 = this.Instance.GetNeighbourDiscoveryExemptionEnabled();
					int sendSize_12 = 0;
					sendSize_12 += BoolMarshaller.SizeOf(result_12);
					result = ch.Allocate(sendSize_12);
					BoolMarshaller.Encode(result.Writer, result_12, ch);
					break;
				case FunctionID.IPSECCONFIGURATOR_SET_ICMP_EXEMPTION_ENABLED:
					bool enabled_3 = BoolMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					this.Instance.SetIcmpExemptionEnabled(enabled_3);
					int sendSize_13 = 0;
					//no size needed
					result = ch.Allocate(sendSize_13);
					break;
				case FunctionID.IPSECCONFIGURATOR_GET_ICMP_EXEMPTION_ENABLED:
					ch.Free(data);
					bool result_14 = this.Instance.GetIcmpExemptionEnabled();
					int sendSize_14 = 0;
					sendSize_14 += BoolMarshaller.SizeOf(result_14);
					result = ch.Allocate(sendSize_14);
					BoolMarshaller.Encode(result.Writer, result_14, ch);
					break;
				case FunctionID.IPSECCONFIGURATOR_SET_DHCP_EXEMPTION_ENABLED:
					bool enabled_4 = BoolMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					this.Instance.SetDhcpExemptionEnabled(enabled_4);
					int sendSize_15 = 0;
					//no size needed
					result = ch.Allocate(sendSize_15);
					break;
				case FunctionID.IPSECCONFIGURATOR_GET_DHCP_EXEMPTION_ENABLED:
					ch.Free(data);
					bool result_16 = this.Instance.GetDhcpExemptionEnabled();
					int sendSize_16 = 0;
					sendSize_16 += BoolMarshaller.SizeOf(result_16);
					result = ch.Allocate(sendSize_16);
					BoolMarshaller.Encode(result.Writer, result_16, ch);
					break;
				// The cipher category uses its own marshaller, both for decoding here and for
				// sizing and encoding in the getter below.
				case FunctionID.IPSECCONFIGURATOR_SET_CIPHER_CATEGORY:
					IPsecCipherCategory category = IPsecCipherCategoryMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					this.Instance.SetCipherCategory(category);
					int sendSize_17 = 0;
					//no size needed
					result = ch.Allocate(sendSize_17);
					break;
				case FunctionID.IPSECCONFIGURATOR_GET_CIPHER_CATEGORY:
					ch.Free(data);
					IPsecCipherCategory result_18 = this.Instance.GetCipherCategory();
					int sendSize_18 = 0;
					sendSize_18 += IPsecCipherCategoryMarshaller.SizeOf(result_18);
					result = ch.Allocate(sendSize_18);
					IPsecCipherCategoryMarshaller.Encode(result.Writer, result_18, ch);
					break;
				// NAT traversal is decoded with IPsecNatTraversalMarshaller and passed to
				// SetNatTraversal as is.
				case FunctionID.IPSECCONFIGURATOR_SET_NAT_TRAVERSAL:
					IPsecNatTraversal natTravEnabled = IPsecNatTraversalMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					this.Instance.SetNatTraversal(natTravEnabled);
					int sendSize_19 = 0;
					//no size needed
					result = ch.Allocate(sendSize_19);
					break;
				case FunctionID.IPSECCONFIGURATOR_GET_NAT_TRAVERSAL:
					ch.Free(data);
					IPsecNatTraversal result_20 = this.Instance.GetNatTraversal();
					int sendSize_20 = 0;
					sendSize_20 += IPsecNatTraversalMarshaller.SizeOf(result_20);
					result = ch.Allocate(sendSize_20);
					IPsecNatTraversalMarshaller.Encode(result.Writer, result_20, ch);
					break;
				default:
					Dus.Fatal("Unsupported method: " + methodId);
					break;
			}
			return result;

		}

		public void IncreaseReferenceCount()
		{
			mReferenceCount++;
		}

		/// <summary>
		/// Example: with the count at 2, an amount of 2 returns 0, and an amount of 3 fails the
		/// assert.
		/// </summary>
		public int DecreaseReferenceCount(int amount)
		{
			mReferenceCount -= amount;
			Dus.Assert(mReferenceCount >= 0, "Negative reference count");

			return mReferenceCount;
		}

		/// <summary>
		/// Routes the decrease through the connection, with the interface type, instead of changing
		/// the count directly.
		/// </summary>
		void DecreaseReferenceCountLocked(int amount)
		{
			mConnection.DecreaseStubReferenceCount(this, amount, typeof(IIPsecConfigurator));
		}
	}
}
