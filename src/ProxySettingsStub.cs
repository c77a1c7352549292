/*
 * Server-side dispatcher for IProxySettings calls. Receive reads the module id and function id
 * from an incoming request, runs the matching method on the wrapped Instance, and returns a newly
 * allocated reply holding only the encoded return value. A remove-reference request carries an
 * amount, which is handed to the connection handler's DecreaseStubReferenceCount with this stub
 * and its interface type rather than subtracted here. The stub starts with one reference,
 * increments arrive through IncreaseReferenceCount, and DecreaseReferenceCount asserts that the
 * count never drops below zero.
 */
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
    internal class ProxySettingsStub : Ixvera.Proglibs.Ipc2.IStub
    {
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;

        /// <summary>
        /// The real object that every method case in Receive forwards to; set once in the
        /// constructor.
        /// </summary>
        internal IProxySettings Instance
        {
            get;
        }

        public int Id
        {
            get;
        }

        public object Key
        {
            get;
        }

        /// <summary>
        /// Returns false only for the PROXYSETTINGS_GET_PROXY_AUTH_PWD id and true for every other
        /// id, unknown ones included, so that one call can be told apart from all others.
        /// </summary>
        public bool LogCall(int methodId)
        {
            bool log = true;
            FunctionID fid = (FunctionID)methodId;
            if (fid == FunctionID.PROXYSETTINGS_GET_PROXY_AUTH_PWD)
            {
                log = false;
            }
            return log;
        }


        /// <summary>
        /// Expects data positioned at the module id byte, since no stub id is read here. Returns
        /// the reply stream, or null when the function id is unknown and Dus.Fatal returns.
        /// </summary>
        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream ret = null;
            ByteMarshaller.Decode(data.Reader, ch);        // skip module id
            // The function id picks the case below; any arguments follow it in the same stream.
            int command = IntMarshaller.Decode(data.Reader, ch);

            FunctionID func = (FunctionID)command;
            switch (func)
            {
                case FunctionID.PROXYSETTINGS__REMOVE_REF:
                    {
                        // The amount is read before data is freed. It is the proxy's whole
                        // reference count, for example 3 after two increments on the proxy side.
                        int parAmountDecrease_ = IntMarshaller.Decode(data.Reader, ch);
                        DecreaseReferenceCountLocked(parAmountDecrease_);
                        // The reply has size zero but is still a real stream, so the proxy's Send
                        // gets something to free.
                        ret = ch.Allocate(0);
                        ch.Free(data);
                        break;
                    }

                // No arguments follow the function id in this or any getter case, so the request
                // is freed before Instance is called.
                case FunctionID.PROXYSETTINGS_IS_PROXY_ENABLED:
                    {
                        // read in:
                        ch.Free(data);

						// call:
						bool _returnValue_ = Instance.IsProxyEnabled();


						// The reply size is the sum of the encoded outputs; with only a return
						// value, it equals that value's encoded size.
						int _sendSize_ = 0;
						_sendSize_ += BoolMarshaller.SizeOf(_returnValue_);

                        ret = ch.Allocate(_sendSize_);
						BoolMarshaller.Encode(ret.Writer, _returnValue_, ch);
                    }
                    break;
                    
                case FunctionID.PROXYSETTINGS_GET_PROXY_TYPE:
                    {
                        // read in:
                        ch.Free(data);

						// call:
						ProxyTypes _returnValue_ = Instance.GetProxyType();


						int _sendSize_ = 0;
						_sendSize_ += ProxyTypesMarshaller.SizeOf(_returnValue_);

                        ret = ch.Allocate(_sendSize_);
						ProxyTypesMarshaller.Encode(ret.Writer, _returnValue_, ch);
                    }
                    break;
                    
                case FunctionID.PROXYSETTINGS_GET_PROXY_NAME:
                    {
                        // read in:
                        ch.Free(data);

						// call:
						string _returnValue_ = Instance.GetProxyName();


						int _sendSize_ = 0;
						// A string's encoded size depends on its content, so it is measured from
						// the returned value before the reply is allocated.
						_sendSize_ += StringMarshaller.SizeOf(_returnValue_);

                        ret = ch.Allocate(_sendSize_);
						StringMarshaller.Encode(ret.Writer, _returnValue_, ch);
                    }
                    break;
                    
                case FunctionID.PROXYSETTINGS_GET_PROXY_HTTP_PORT:
                    {
                        // read in:
                        ch.Free(data);

						// call:
						int _returnValue_ = Instance.GetProxyHttpPort();


						int _sendSize_ = 0;
						_sendSize_ += IntMarshaller.SizeOf(_returnValue_);

                        ret = ch.Allocate(_sendSize_);
						IntMarshaller.Encode(ret.Writer, _returnValue_, ch);
                    }
                    break;
                    
                case FunctionID.PROXYSETTINGS_IS_SECURED_PROXY_ENABLED:
                    {
                        // read in:
                        ch.Free(data);

						// call:
						bool _returnValue_ = Instance.IsSecuredProxyEnabled();


						int _sendSize_ = 0;
						_sendSize_ += BoolMarshaller.SizeOf(_returnValue_);

                        ret = ch.Allocate(_sendSize_);
						BoolMarshaller.Encode(ret.Writer, _returnValue_, ch);
                    }
                    break;
                    
                case FunctionID.PROXYSETTINGS_GET_SECURED_PROXY_NAME:
                    {
                        // read in:
                        ch.Free(data);

						// call:
						string _returnValue_ = Instance.GetSecuredProxyName();


						int _sendSize_ = 0;
						_sendSize_ += StringMarshaller.SizeOf(_returnValue_);

                        ret = ch.Allocate(_sendSize_);
						StringMarshaller.Encode(ret.Writer, _returnValue_, ch);
                    }
                    break;
                    
                case FunctionID.PROXYSETTINGS_GET_SECURED_PROXY_PORT:
                    {
                        // read in:
                        ch.Free(data);

						// call:
						int _returnValue_ = Instance.GetSecuredProxyPort();


						int _sendSize_ = 0;
						_sendSize_ += IntMarshaller.SizeOf(_returnValue_);

                        ret = ch.Allocate(_sendSize_);
						IntMarshaller.Encode(ret.Writer, _returnValue_, ch);
                    }
                    break;
                    
                case FunctionID.PROXYSETTINGS_IS_PROXY_AUTHORIZED:
                    {
                        // read in:
                        ch.Free(data);

						// call:
						bool _returnValue_ = Instance.IsProxyAuthorized();


						int _sendSize_ = 0;
						_sendSize_ += BoolMarshaller.SizeOf(_returnValue_);

                        ret = ch.Allocate(_sendSize_);
						BoolMarshaller.Encode(ret.Writer, _returnValue_, ch);
                    }
                    break;
                    
                case FunctionID.PROXYSETTINGS_GET_PROXY_AUTH_TYPE:
                    {
                        // read in:
                        ch.Free(data);

						// call:
						ProxyAuthTypes _returnValue_ = Instance.GetProxyAuthType();


						int _sendSize_ = 0;
						_sendSize_ += ProxyAuthTypesMarshaller.SizeOf(_returnValue_);

                        ret = ch.Allocate(_sendSize_);
						ProxyAuthTypesMarshaller.Encode(ret.Writer, _returnValue_, ch);
                    }
                    break;
                    
                case FunctionID.PROXYSETTINGS_GET_PROXY_AUTH_USER:
                    {
                        // read in:
                        ch.Free(data);

						// call:
						string _returnValue_ = Instance.GetProxyAuthUser();


						int _sendSize_ = 0;
						_sendSize_ += StringMarshaller.SizeOf(_returnValue_);

                        ret = ch.Allocate(_sendSize_);
						StringMarshaller.Encode(ret.Writer, _returnValue_, ch);
                    }
                    break;
                    
                // Handled like the other string getters; only LogCall treats this id differently.
                case FunctionID.PROXYSETTINGS_GET_PROXY_AUTH_PWD:
                    {
                        // read in:
                        ch.Free(data);

						// call:
						string _returnValue_ = Instance.GetProxyAuthPwd();


						int _sendSize_ = 0;
						_sendSize_ += StringMarshaller.SizeOf(_returnValue_);

                        ret = ch.Allocate(_sendSize_);
						StringMarshaller.Encode(ret.Writer, _returnValue_, ch);
                    }
                    break;
                    
                case FunctionID.PROXYSETTINGS_GET_PROXY_AUTH_DOMAIN:
                    {
                        // read in:
                        ch.Free(data);

						// call:
						string _returnValue_ = Instance.GetProxyAuthDomain();


						int _sendSize_ = 0;
						_sendSize_ += StringMarshaller.SizeOf(_returnValue_);

                        ret = ch.Allocate(_sendSize_);
						StringMarshaller.Encode(ret.Writer, _returnValue_, ch);
                    }
                    break;
                    

                // Reached for any function id not listed above; the message includes the numeric
                // command, and ret stays null.
                default:
                    Dus.Fatal(
                        "Unsupported method: " + command
                    );
                    break;
            }

            return ret;
        }

        //
        // reference counting
        //

        internal ProxySettingsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IProxySettings instance)
        {
            mModuleId = ch.GetModuleId("cosi");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        // should only be called in ConnectionHandler.GetOrCreateStub(...)
        public void IncreaseReferenceCount()
        {
            // Has no lock of its own; the comment above limits callers to GetOrCreateStub.
            mReferenceCount++;
        }

        /// <summary>
        /// Subtracts the amount sent by a proxy and returns what remains, e.g. 3 - 3 = 0; the
        /// assert trips if a proxy returns more references than the stub holds.
        /// </summary>
        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;
            Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }

        /// <summary>
        /// Leaves mReferenceCount untouched itself and passes this stub, the amount and the
        /// IProxySettings type to the connection handler.
        /// </summary>
        private void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IProxySettings));
        }

        /// <summary>
        /// Starts at 1, matching the proxy's initial count for the reference created along with the
        /// stub.
        /// </summary>
        private int mReferenceCount = 1;
    }
}
