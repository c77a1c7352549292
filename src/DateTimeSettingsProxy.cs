using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;
using System;
using System.Collections.Generic;

namespace Ixvera.IFace.Cosi
{
    /// <summary>
    /// This is the proxy for the DateTimeSettings. For each supported method it sends a RPC to the relevant stub.
    /// </summary>
    internal class DateTimeSettingsProxy : IDateTimeSettings, IProxy
    {
        private bool mDisposed = false;
        private ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        private int mReferenceCount = 1;
        private byte mModuleId;

        /// <summary>
        /// Set the stub identifier and the connection for the DateTimeSettings proxy.
        /// </summary>
        /// <param name="stubId">The identifier of the stub.</param>
        /// <param name="connectionHandler">The connection that is used to perform remote procedure calls.</param>
        internal DateTimeSettingsProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("cosi");
        }

        /// <summary>
        /// Gets the identifier of the stub that this proxy calls.
        /// </summary>
        public int StubId
        {
            get;
        }

        /// <summary>
        /// When this is called through garbage collection, the destructor will release the instance references from the
        /// client <see cref="Stub"/> and the IPC Server will notice this and generate an internal error in the client
        /// process if there are still other processes with references to the service.
        /// </summary>
        ~DateTimeSettingsProxy()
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
                // We want to swallow all exceptions here since we're in the destructor
            }
        }

        /// <summary>
        /// Used to request that the stub will decrease reference counts.
        /// </summary>
        public void ReleaseReferences()
        {
            // The flag is set before sending so that the finalizer skips a second release, even if
            // the send below throws.
            mDisposed = true;

            // When the connection is already gone, no remove-ref message is sent, but the proxy is
            // still removed from the handler.
            if (mConnectionHandler.IsConnected)
            {
                // The header is 13 bytes: stub id (4), module id (1), function id (4), and the
                // reference count to drop (4).
                int messageSize = 13;
                ByteStream managedData = mConnectionHandler.Allocate(messageSize);
                IntMarshaller.Encode(managedData.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(managedData.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(managedData.Writer, (int)FunctionID.DATETIMESETTINGS__REMOVE_REF, mConnectionHandler);
                // All references this proxy has taken are returned in one message. For example,
                // after one IncreaseReferenceCount the stub drops 2.
                IntMarshaller.Encode(managedData.Writer, mReferenceCount, mConnectionHandler);

                ByteStream response = mConnectionHandler.Send(managedData, true);
                mConnectionHandler.Free(response);
            }

            mConnectionHandler.RemoveProxy(StubId);
        }

                /// <summary>
        /// Increases the proxy reference count.
        /// </summary>
        public void IncreaseReferenceCount()
        {
            // Locks on the proxy itself. Code that also locks this instance will wait on the same
            // lock.
            lock (this)
            {
                mReferenceCount++;
            }
        }

        /// <returns>IFace:DateTime/DateTimeImpl (C++-type: const DateTime&amp; : ?in)</returns>
        public Datetime.DateTime GetDateTime()
        {
            // Nine bytes hold the stub id (4), the module id (1) and the function id (4).
            int messageSize = 9;
            ByteStream managedData = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(managedData.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(managedData.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(managedData.Writer, (int)FunctionID.DATETIMESETTINGS_GET_DATE_TIME, mConnectionHandler);

            ByteStream reader = mConnectionHandler.Send(managedData, true);
            // Send returns null when the connection drops mid-call. A method that returns a value
            // cannot continue from that, so this is asserted.
            Dus.Assert(reader != null, "The connection was lost unexpectedly during method call but 'DateTimeSettings.GetDateTime' has a return value or out params!");
            // The DateTime type belongs to the Datetime interface, so its marshaller takes the
            // brokers cast to that module's broker type.
            Datetime.DateTime result = Datetime.DateTimeMarshaller.Decode(reader.Reader, mConnectionHandler, (Datetime.IInterfaceBrokers)mBrokers);
            mConnectionHandler.Free(reader);

            // This keeps the proxy reachable until the reply has been decoded. Otherwise the
            // finalizer could release the stub during the call.
            GC.KeepAlive(this);
            return result;
        }

        /// <param name="dateTime">IFace:DateTime/DateTimeImpl (C++-type: const DateTime&amp; : ?in)</param>
        public void SetDateTime(Datetime.DateTime dateTime)
        {
            int messageSize = 9;

            // The argument's size is added to the 9-byte header before allocation, because the
            // buffer is sized once, up front.
            messageSize += Datetime.DateTimeMarshaller.SizeOf(dateTime);
            ByteStream managedData = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(managedData.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(managedData.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(managedData.Writer, (int)FunctionID.DATETIMESETTINGS_SET_DATE_TIME, mConnectionHandler);

            Datetime.DateTimeMarshaller.Encode(managedData.Writer, dateTime, mConnectionHandler, (Datetime.IInterfaceBrokers)mBrokers);
            ByteStream response = mConnectionHandler.Send(managedData, true);
            mConnectionHandler.Free(response);

            GC.KeepAlive(this);
        }

        /// <returns>cs2-type: string </returns>
        public string GetTimeZone()
        {
            int messageSize = 9;
            ByteStream managedData = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(managedData.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(managedData.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(managedData.Writer, (int)FunctionID.DATETIMESETTINGS_GET_TIME_ZONE, mConnectionHandler);

            ByteStream reader = mConnectionHandler.Send(managedData, true);
            Dus.Assert(reader != null, "The connection was lost unexpectedly during method call but 'DateTimeSettings.GetTimeZone' has a return value or out params!");
            string result = StringMarshaller.Decode(reader.Reader, mConnectionHandler);
            mConnectionHandler.Free(reader);

            GC.KeepAlive(this);
            return result;
        }

        /// <param name="timeZone">cs2-type: string </param>
        public void SetTimeZone(string timeZone)
        {
            int messageSize = 9;

            // The string's encoded size is added to the 9-byte header before allocation.
            messageSize += StringMarshaller.SizeOf(timeZone);
            ByteStream managedData = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(managedData.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(managedData.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(managedData.Writer, (int)FunctionID.DATETIMESETTINGS_SET_TIME_ZONE, mConnectionHandler);

            StringMarshaller.Encode(managedData.Writer, timeZone, mConnectionHandler);
            ByteStream response = mConnectionHandler.Send(managedData, true);
            mConnectionHandler.Free(response);

            GC.KeepAlive(this);
        }

        /// <returns>List&lt;cs2-type: string &gt;</returns>
        public List<string> GetAllTimeZones()
        {
            int messageSize = 9;
            ByteStream managedData = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(managedData.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(managedData.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(managedData.Writer, (int)FunctionID.DATETIMESETTINGS_GET_ALL_TIME_ZONES, mConnectionHandler);

            ByteStream reader = mConnectionHandler.Send(managedData, true);
            Dus.Assert(reader != null, "The connection was lost unexpectedly during method call but 'DateTimeSettings.GetAllTimeZones' has a return value or out params!");
            List<string> result = StringListMarshaller.Decode(reader.Reader, mConnectionHandler, mBrokers);
            mConnectionHandler.Free(reader);

            GC.KeepAlive(this);
            return result;
        }

    }
}
