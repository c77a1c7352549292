using System.IO;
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
    public static class NtpMarshaller
    {
        /// <summary>
        /// An interface reference travels as a single 4-byte stub id, never as object data.
        /// </summary>
        public static int SizeOf(INtp value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, INtp ntp, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // A client only ever holds proxies, so it sends back the id of the remote stub the
            // proxy stands for.
            if (!ch.IsServer)
            {
                IProxy toEncode = ntp as IProxy;
                toSend.Write(toEncode.StubId);
            }
            else
            {
                // A server passes out its own object: an existing stub for the same object is
                // reused, otherwise one is made.
                IStub stub = ch.GetOrCreateStub(ntp, typeof(INtp), (object key, int id, ConnectionHandler handler) =>
                {
                    return brokers.Cosi.MakeNtpStub(key, id, handler, brokers, ntp);
                });
                toSend.Write(stub.Id);
            }
        }
        
        /// <summary>
        /// Mirrors Encode: a client turns the id into a proxy, a server looks up the stub it issued
        /// earlier.
        /// </summary>
        public static INtp Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            INtp instance = null;

            int id = data.ReadInt32();
            if (!ch.IsServer)
            {
                // An id already known yields the existing proxy instead of a second one, so counts
                // for one stub stay in one place.
                instance = ch.GetOrCreateProxy(id, (int stubId, ConnectionHandler handler) => 
                {
                    return brokers.Cosi.MakeNtpProxy(stubId, handler, brokers);
                }) as INtp;
            }
            else
            {
                IStub stub = ch.GetStub(id);
                instance = brokers.Cosi.GetNtpInstance(stub);
            }
            return instance;
        }
    }
}
