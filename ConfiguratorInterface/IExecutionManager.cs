/*
 * Starts, stops and restarts services named by structured or string name, optionally with their
 * dependencies, and starts or stops the applications as a whole.
 */
using omg.org.CosNaming;

namespace ConfiguratorInterface
{
    public interface IExecutionManager
    {
        void Start(NameComponent[] serviceName, bool withDependencies);
        void Stop(string serviceName, bool withDependencies = false);
        void Stop(NameComponent[] serviceName, bool withDependencies = false);
        void RestartService(NameComponent[] serviceName);
        garvito.ru.InfraServer.ServiceStatus GetStatus(NameComponent[] serviceName);
        void StartApplications();
        void StopApplications();
    }
}
