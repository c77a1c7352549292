/*
 * Declares enabling and disabling a WebApplication on the web server.
 */
namespace Ixvera.IFace.Cosi {
    public interface IWebServer {
        void EnableApplication(WebApplication app);

        void DisableApplication(WebApplication app);
    }
}
