/*
 * Declares a publish-subscribe contract for card readers. A client subscribes with a name and an
 * ISmartCardsClient, which then receives insertion, removal and processing events for each reader,
 * plus notice when the revocation-check or NFC UID settings change. Operations such as PIN checks
 * and card tests return void and deliver their results through the reply handler passed in.
 */
namespace Ixvera.IFace.Cosi {
    public interface ISmartCardsServer {
        void Subscribe(string clientName, ISmartCardsClient observer);

        void Unsubscribe(ISmartCardsClient observer);

        void CheckPinCode(string certificateHash, string pinCode, ICheckPinCodeReplyHandler replyHandler);

        void SetCertificateRevocationCheckEnabled(bool enabled);

        void SetCertificateRevocationCheckTimeout(int timeout);

        void SetNfcUidFormat(UidFormat format);

        /// <summary>
        /// The test takes its own revocation flag and timeout as arguments, separate from the
        /// values stored through SetCertificateRevocationCheckEnabled and
        /// SetCertificateRevocationCheckTimeout.
        /// </summary>
        void TestSmartCards(
            bool checkRevocation,
            int revocationCheckTimeout,
            ITestSmartCardReplyHandler replyHandler);

        void TestNfcCards(UidFormat format, ITestNfcCardReplyHandler replyHandler);

        System.Collections.Generic.List<string> GetCardReaderNames();
    }

    public interface ISmartCardsClient {
        void CardInserted(string readerId);

        /// <summary>
        /// The certificates read from the card arrive as a list, alongside the ProcessCardResult
        /// status for the reader.
        /// </summary>
        void SmartCardProcessed(
            string readerId,
            ProcessCardResult status,
            System.Collections.Generic.List<Certificate> certificates);

        void NfcCardProcessed(
            string readerId,
            ProcessCardResult status,
            string formattedUid);

        void CardRemoved(string readerId);

        void CertificateRevocationCheckEnabledChanged(bool enabled);

        void CertificateRevocationCheckTimeoutChanged(int timeout);

        void NfcUidFormatChanged(UidFormat format);
    }

    public interface ITestSmartCardReplyHandler {
        void Done(System.Collections.Generic.List<SmartCardTestResult> result);
    }

    public interface ITestNfcCardReplyHandler {
        void Done(System.Collections.Generic.List<NfcCardTestResult> result);
    }

    public enum ProcessCardResult {
        Ok,
        Unreadable,
    }

    public enum SmartCardLoginProblem {
        NotTimeValid,
        ChainInvalid,
        NoPrivateKey,
        NoIdentityCertificate,
        NoUpn,
        NoSmartCardLogonPurpose,
    }
}
