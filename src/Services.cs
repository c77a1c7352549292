namespace Ixvera.IFace.Cosi {
    /**
     * To get a reference to a specific service \see IServiceControl::registerService().
     * Use the IService to control a service e.g. start/stop.
     * If you want to be informed of changes regarding a specific service you could register an observer at the specific   \see IServiceObserver.
     * Use `IService::unregister` to unregister the observer.
     */
    public interface IServiceControl {
        /// <summary>
        /// Returns the handle for serviceName and registers observer on it at the same time; use
        /// IService.Unregister with the same observer to stop notifications.
        /// </summary>
        IService RegisterService(string serviceName, IServiceObserver observer);
    }

    /**
     * Easy use of a specific service like http_service.
     */
    public interface IService {
        void StartService();

        void StopService();

        void Unregister(IServiceObserver observer);
    }

    /**
     * Used to get information about a registered service.
     */
    public interface IServiceObserver {
        void ServiceStarted();

        void ServiceStopped();
    }
}
