/*
 * Declares callbacks that receive the results of network connection, DotOneX validation and LPR
 * submission tests, plus the network test status codes.
 */
namespace Ixvera.IFace.Cosi {
    public interface ITestReplies {
        void TestNetworkConnectionReply(NetworkTestStatus result);

        void ValidateDotOneXReply(
            Ixvera.IFace.Cosi.DotOneXValidateResult result,
            string identityName);

        void TestLprSubmissionReply(bool result);
    }

    public enum NetworkTestStatus {
        Ok,
        SocketError,
        Timeout,
        Unreachable,
        TransmissionError,
    }
}
