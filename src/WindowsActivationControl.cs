using System.Collections.Generic;

namespace Ixvera.IFace.Cosi {
    /** Use this class to activate a Windows client via online or phone activation. */
    public interface IWindowsActivationControl {

        /// Use to check the activation status of Windows.
        bool GetIsWindowsActivated();

        /** Use to trigger a Windows activation via network connection.
         * \param resultHandler
         *      Will be informed about the success/failure of the request.
         *      On error, the replyhandler will deliver the 'previously reported error'   \see IWindowsActivationReplyHandler::ActivationFailed.
         */
        void NetworkActivationRequest(IWindowsActivationReplyHandler resultHandler);

        /**
         * Use to get the Installation ID via system (of Wind 7 here) functions.
         * This ID is needed for requesting a OFFLINE Windows activation via the phone hotline.
         */
        string GetWindowsInstallationId();

        /** Use to trigger a Windows activation via offline method.
         * \param windowsInstallationId
         *      The installation ID read from the "real" MFD is forwarded by COSI
         * to AC_Engine <br> \param confirmationId The actual conf ID is given to COSI via e.g. a
         * Wizard by phone call <br> \param resultHandler Will be informed about the success/failure
         * of the request.
         */
        void OfflineActivationRequest(
            string windowsInstallationId,
            string confirmationId,
            IWindowsActivationReplyHandler resultHandler);

        /// <summary>
        /// Phone hotline numbers by country, used for offline activation with the installation ID.
        /// </summary>
        List<WindowsActivationCountryPhoneNumbers> GetWindowsActivationCountryPhoneNumbersList();
    }

    /// Use this interface to get the result of a Windows activation.
    public interface IWindowsActivationReplyHandler {

        /// <summary>
        /// Exactly one of these two callbacks answers each activation request.
        /// </summary>
        void ActivationSucceeded();

        /// <summary>
        /// Takes no argument, so the failure reason is not passed in this call.
        /// </summary>
        void ActivationFailed();
    }
}
