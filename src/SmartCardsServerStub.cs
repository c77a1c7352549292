/*
 * Receives requests for one ISmartCardsServer instance, decodes them in the order the proxy wrote
 * them, calls the instance and returns a reply buffer. Receive reads past the module id byte,
 * switches on the function id and decodes the arguments. Each case frees the request buffer before
 * calling the instance. Void methods get a zero-length reply, and GetCardReaderNames gets an
 * encoded string list. The reference count starts at 1; remove-ref requests lower it through the
 * connection by the amount the proxy sends.
 */
namespace Ixvera.IFace.Cosi
{
    using Ixvera.Proglibs.Dus;
    using Ixvera.Proglibs.Ipc2;
    using System;
    using System.Collections.Generic;

    internal class SmartCardsServerStub : IStub
    {
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        private int mReferenceCount = 1;

        /// <summary>
        /// The key is the local object this stub wraps, as passed from GetOrCreateStub by the
        /// marshallers. The id is what the proxy writes as its stub id.
        /// </summary>
        internal SmartCardsServerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, ISmartCardsServer instance)
        {
            mModuleId = ch.GetModuleId("cosi");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        internal ISmartCardsServer Instance { get; }

        public int Id { get; }

        public object Key { get; }

        /// <summary>
        /// Returns false only for CheckPinCode, whose arguments include the pin code. Every other
        /// function id, including unknown ones, returns true.
        /// </summary>
        public bool LogCall(int methodId)
        {
            bool ret = true;
            FunctionID iid = (FunctionID)methodId;
            switch( iid )
            {
				case FunctionID.SMARTCARDSSERVER_CHECK_PIN_CODE:
					ret = false;
					break;
				default:
					ret = true;
					break;
            }
            return ret;
        }

        /// <summary>
        /// Every case decodes all its arguments before freeing data, because the reader points into
        /// that buffer. A case that frees first and then reads would read a released buffer.
        /// </summary>
        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream returnValue = null;

            // The module id byte is read and discarded only to move the reader to the function id.
            ByteMarshaller.Decode(data.Reader, ch);
            int iidAsInt = IntMarshaller.Decode(data.Reader, ch);
            FunctionID iid = (FunctionID)iidAsInt;
            switch (iid)
            {
                case FunctionID.SMARTCARDSSERVER__REMOVE_REF:
                {
                    // The amount is the proxy's whole reference count, not 1.
                    int amount = IntMarshaller.Decode(data.Reader, ch);
                    DecreaseReferenceCountLocked(amount);

                    returnValue = ch.Allocate(0);

                    ch.Free(data);
                    break;
                }
                case FunctionID.SMARTCARDSSERVER_SUBSCRIBE:
                {
					// Decoding the observer turns its wire id into a callable object through the
					// brokers, so the instance receives something it can call back.
					string clientName = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode( data.Reader, ch );
					ISmartCardsClient observer = SmartCardsClientMarshaller.Decode( data.Reader, ch, mBrokers );
                    ch.Free( data );

					Instance.Subscribe( clientName, observer );
                    int totalSize = 0;
                    returnValue = ch.Allocate( totalSize );
                    break;
                }
                case FunctionID.SMARTCARDSSERVER_UNSUBSCRIBE:
                {
					ISmartCardsClient observer = SmartCardsClientMarshaller.Decode( data.Reader, ch, mBrokers );
                    ch.Free( data );

					Instance.Unsubscribe( observer );
                    int totalSize = 0;
                    returnValue = ch.Allocate( totalSize );
                    break;
                }
                case FunctionID.SMARTCARDSSERVER_CHECK_PIN_CODE:
                {
					string certificateHash = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode( data.Reader, ch );
					string pinCode = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode( data.Reader, ch );
					ICheckPinCodeReplyHandler replyHandler = CheckPinCodeReplyHandlerMarshaller.Decode( data.Reader, ch, mBrokers );
                    ch.Free( data );

					Instance.CheckPinCode( certificateHash, pinCode, replyHandler );
                    int totalSize = 0;
                    returnValue = ch.Allocate( totalSize );
                    break;
                }
                case FunctionID.SMARTCARDSSERVER_SET_CERTIFICATE_REVOCATION_CHECK_ENABLED:
                {
					bool enabled = Ixvera.Proglibs.Ipc2.BoolMarshaller.Decode( data.Reader, ch );
                    ch.Free( data );

					Instance.SetCertificateRevocationCheckEnabled( enabled );
                    int totalSize = 0;
                    returnValue = ch.Allocate( totalSize );
                    break;
                }
                case FunctionID.SMARTCARDSSERVER_SET_CERTIFICATE_REVOCATION_CHECK_TIMEOUT:
                {
					int timeout = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode( data.Reader, ch );
                    ch.Free( data );

					Instance.SetCertificateRevocationCheckTimeout( timeout );
                    int totalSize = 0;
                    returnValue = ch.Allocate( totalSize );
                    break;
                }
                case FunctionID.SMARTCARDSSERVER_SET_NFC_UID_FORMAT:
                {
					UidFormat format = UidFormatMarshaller.Decode( data.Reader, ch );
                    ch.Free( data );

					Instance.SetNfcUidFormat( format );
                    int totalSize = 0;
                    returnValue = ch.Allocate( totalSize );
                    break;
                }
                case FunctionID.SMARTCARDSSERVER_TEST_SMART_CARDS:
                {
					bool checkRevocation = Ixvera.Proglibs.Ipc2.BoolMarshaller.Decode( data.Reader, ch );
					int revocationCheckTimeout = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode( data.Reader, ch );
					ITestSmartCardReplyHandler replyHandler = TestSmartCardReplyHandlerMarshaller.Decode( data.Reader, ch, mBrokers );
                    ch.Free( data );

					Instance.TestSmartCards( checkRevocation, revocationCheckTimeout, replyHandler );
                    int totalSize = 0;
                    returnValue = ch.Allocate( totalSize );
                    break;
                }
                case FunctionID.SMARTCARDSSERVER_TEST_NFC_CARDS:
                {
					UidFormat format = UidFormatMarshaller.Decode( data.Reader, ch );
					ITestNfcCardReplyHandler replyHandler = TestNfcCardReplyHandlerMarshaller.Decode( data.Reader, ch, mBrokers );
                    ch.Free( data );

					Instance.TestNfcCards( format, replyHandler );
                    int totalSize = 0;
                    returnValue = ch.Allocate( totalSize );
                    break;
                }
                case FunctionID.SMARTCARDSSERVER_GET_CARD_READER_NAMES:
                {
                    ch.Free(data);

                    // There are no arguments, so the request is freed before the call.
                    List<string> _calleeResult = Instance.GetCardReaderNames();
                    int totalSize = 0;
                    // The reply is sized from the result first, so the allocated buffer exactly
                    // fits the encoded list.
                    totalSize += StringListMarshaller.SizeOf(_calleeResult);
                    returnValue = ch.Allocate(totalSize);
                    StringListMarshaller.Encode(returnValue.Writer, _calleeResult, ch, mBrokers);

                    break;
                }
                default:
                    // Reached for any function id not listed above, for example one meant for
                    // another interface.
                    Dus.Fatal("Unsupported method: " + iidAsInt);
                    break;
            }
            return returnValue;
        }

        public void IncreaseReferenceCount()
        {
            mReferenceCount++;
        }

        /// <summary>
        /// Returns the remaining count. For example, a count of 3 minus an amount of 3 leaves 0,
        /// while an amount of 4 trips the assert.
        /// </summary>
        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;
            Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }

        /// <summary>
        /// Goes through the connection rather than calling DecreaseReferenceCount directly, passing
        /// the interface type along with the amount.
        /// </summary>
        private void DecreaseReferenceCountLocked( int amount )
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(ISmartCardsServer));
        }
    }
}
