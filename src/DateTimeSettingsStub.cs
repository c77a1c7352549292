using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;
using System;
using System.Collections.Generic;

namespace Ixvera.IFace.Cosi
{
    /// <summary>
    /// This is the stub for DateTimeSettings. For each method that is supported it will get the relevant input parameters
    /// out from the client and send the return parameters back. In between that it will do the controller that owns the DateTimeSettings handle
    /// calls to the actuall DateTimeSettings object.
    /// </summary>
    internal class DateTimeSettingsStub : IStub
    {
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        private int mReferenceCount = 1;

        /// <summary>
        /// Set the handle identifier and the object reference for the DateTimeSettings stub.
        /// </summary>
        /// <param name="key">The identifier of the object that this stub will be holding.</param>
        /// <param name="id">The identifier of the stub, used by the other end of the connection that holds the proxy for this stub.</param>
        /// <param name="ch">The connection that is used to handle all connections.</param>
        /// <param name="brokers">The interface implementation providers</param>
        /// <param name="instance">The DateTimeSettings object reference</param>
        internal DateTimeSettingsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IDateTimeSettings instance)
        {
          mModuleId = ch.GetModuleId("cosi");
          Key = key;
          Id = id;
          mConnection = ch;
          mBrokers = brokers;
          Instance = instance;
        }

        /// <summary>
        /// Gets the instance that this stub is holding.
        /// </summary>
        internal IDateTimeSettings Instance
        {
            get;
        }

        /// <summary>
        /// Gets the identifier of this stub.
        /// </summary>
        public int Id
        {
            get;
        }

        /// <summary>
        /// Gets the key that identifies the object that this stub is holding.
        /// </summary>
        public object Key
        {
            get;
        }

        /// <summary>
        /// Stub interface to log every call, not only remote calls
        /// </summary>
        /// <param name="methodId">methodId</param>
        /// <returns>true if call need to be logged</returns>
        public bool LogCall(int methodId)
        {
            return true;
        }
        
        /// <summary>
        /// Called by the <see cref="ConnectionHandler"/> when the stub needs to dispatch a method call to the implementation.
        /// </summary>
        /// <param name="data">The parameters of the method call without the module identifier and function identifier.</param>
        /// <param name="ch">The connection that dispatched the call.</param>
        /// <returns>A stream holding the return data of the method call or null in case of a void method.</returns>
        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream resultStream = null;

            // The module byte is read and discarded, only to move the reader to the function id.
            ByteMarshaller.Decode(data.Reader, ch);
            int methodId = IntMarshaller.Decode(data.Reader, ch);

            FunctionID functionId = (FunctionID)methodId;
            switch (functionId)
            {
                case FunctionID.DATETIMESETTINGS__REMOVE_REF:
                {
                    // This value is the total the proxy collected, not always 1. It has to match
                    // what ReleaseReferences encoded.
                    int refCount = IntMarshaller.Decode(data.Reader, ch);
                    // The drop goes through the connection handler, not DecreaseReferenceCount
                    // directly, so that the handler can decide whether to delete the stub.
                    DecreaseReferenceCountLocked(refCount);
                    // An empty reply is still allocated, so the proxy's Send gets a stream back
                    // and can free it.
                    resultStream = ch.Allocate(0);
                    ch.Free(data);
                }
                break;

                case FunctionID.DATETIMESETTINGS_GET_DATE_TIME:
                
                {
                    // Calls with no arguments free the request stream before running the
                    // implementation. Nothing after this point may read from data.
                    ch.Free(data);

                    Datetime.DateTime result = Instance.GetDateTime();
                    int messageSize = 0;
                    messageSize += Datetime.DateTimeMarshaller.SizeOf(result);
                    resultStream = ch.Allocate(messageSize);
                    Datetime.DateTimeMarshaller.Encode(resultStream.Writer, result, ch, (Datetime.IInterfaceBrokers)mBrokers);
                }
                break;

                case FunctionID.DATETIMESETTINGS_SET_DATE_TIME:
                {
                    Datetime.DateTime dateTime;
                    // The argument must be decoded before data is freed, because it is read from
                    // that stream.
                    dateTime = Datetime.DateTimeMarshaller.Decode(data.Reader, ch, (Datetime.IInterfaceBrokers)mBrokers);
                    ch.Free(data);

                    Instance.SetDateTime(dateTime);

                    // Void methods still get a zero-length reply, so the caller's synchronous Send
                    // returns a stream rather than null.
                    int messageSize = 0;
                    resultStream = ch.Allocate(messageSize);
                }
                break;

                case FunctionID.DATETIMESETTINGS_GET_TIME_ZONE:
                
                {
                    ch.Free(data);

                    string result = Instance.GetTimeZone();
                    int messageSize = 0;
                    messageSize += StringMarshaller.SizeOf(result);
                    resultStream = ch.Allocate(messageSize);
                    StringMarshaller.Encode(resultStream.Writer, result, ch);
                }
                break;

                case FunctionID.DATETIMESETTINGS_SET_TIME_ZONE:
                {
                    string timeZone;
                    // The time zone string must be read before the request stream is freed.
                    timeZone = StringMarshaller.Decode(data.Reader, ch);
                    ch.Free(data);

                    Instance.SetTimeZone(timeZone);

                    int messageSize = 0;
                    resultStream = ch.Allocate(messageSize);
                }
                break;

                case FunctionID.DATETIMESETTINGS_GET_ALL_TIME_ZONES:
                
                {
                    ch.Free(data);

                    List<string> result = Instance.GetAllTimeZones();
                    int messageSize = 0;
                    messageSize += StringListMarshaller.SizeOf(result);
                    resultStream = ch.Allocate(messageSize);
                    StringListMarshaller.Encode(resultStream.Writer, result, ch, mBrokers);
                }
                break;

                default:
                    // An unknown function id is fatal, not ignored, because the rest of the
                    // message cannot be parsed without knowing its layout.
                    Dus.Fatal("Unsupported method: " + methodId);
                    break;
            }

            return resultStream;
        }

        /// <summary>
        /// Increases the stub reference count.
        /// </summary>
        public void IncreaseReferenceCount()
        {
            // Unlike the proxy, this method takes no lock. Changes are expected to come through
            // the connection handler.
            mReferenceCount++;
        }

        /// <summary>
        /// Decreases the stub reference count, which may result in deletion of the object.
        /// </summary>
        /// <param name="amount">amount to decrease with</param>
        /// <returns>the new reference count</returns>
        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;
            // A negative count means more references were released than were taken.
            Dus.Assert(mReferenceCount >= 0, "Negative reference count");

            return mReferenceCount;
        }

        /// <summary>
        /// Decreases the stub reference count, which may result in deletion of the object.
        /// </summary>
        /// <param name="amount">amount to decrease with</param>
        private void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IDateTimeSettings));
        }

    }
}
