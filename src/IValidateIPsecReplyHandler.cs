/*
 * Declares a callback that receives one ValidateIPsecResult when an IPsec validation finishes.
 */
namespace Ixvera.IFace.Cosi {
    public interface IValidateIPsecReplyHandler {
        void Done(ValidateIPsecResult result);
    }
}
