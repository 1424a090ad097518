/*
 * Adapts the remote execution manager to IExecutionManager. Start, Stop and RestartService first
 * offer the operation to the optional transaction; if its TryAdd call returns true the operation
 * is left to the transaction, otherwise it is sent at once through the Robust wrapper. Failures
 * are logged and not thrown, and status, StartApplications and StopApplications bypass the
 * transaction.
 */
using System;
using garvito.ngp.Common.Logging;
using omg.org.CosNaming;
using garvito.ngp.Common;

namespace GuiClient
{
    class ExecutionManagerHelper : ConfiguratorInterface.IExecutionManager
    {
        readonly Robust<garvito.ru.InfraServer.ExecutionManager> _executionManager;
        readonly ConfiguratorInterface.IConfiguartionTransaction _transaction;

        /// <summary>
        /// A null transaction, the default, makes every operation immediate.
        /// </summary>
        public ExecutionManagerHelper(IContainer container, ConfiguratorInterface.IConfiguartionTransaction transaction = null)
        {
            // The factory resolves "ExecutionManager/ExecutionManager" through the container; the
            // `as` cast gives null for an object of another type.
            _executionManager = new Robust<garvito.ru.InfraServer.ExecutionManager>(
                delegate { return container.FindExternalObject("ExecutionManager/ExecutionManager") as garvito.ru.InfraServer.ExecutionManager; });

            _transaction = transaction;
        }

        #region IExecutionManager Members

        public void Start(NameComponent[] name, bool withDependencies)
        {
            // The name is reduced to its service name before it is queued or sent, so both paths
            // use the same key.
            NameComponent[] serviceName = CorbaHelpers.GetServiceName(name);

            if (_transaction != null && _transaction.TryAddStartOperation(serviceName, withDependencies))
                return;

            _executionManager.ExecuteMethod(
                delegate(garvito.ru.InfraServer.ExecutionManager executionManager)
                {
                    executionManager.Start(serviceName, withDependencies);
                },
                delegate(Exception e)
                {
                    // The log entry carries only the service name.
                    Log.Error("Can't start service: {0}", CorbaHelpers.CosNameToString(serviceName));
                });
        }

        public garvito.ru.InfraServer.ServiceStatus GetStatus(NameComponent[] name)
        {
            // SS_UNKNOWN is returned when the remote call fails.
            var status = garvito.ru.InfraServer.ServiceStatus.SS_UNKNOWN;
            _executionManager.ExecuteMethod(
                executionManager => status = executionManager.GetStatus(CorbaHelpers.GetServiceName(name)),
                e => Log.Error("Can't get the status of service: {0}", CorbaHelpers.CosNameToString(name)));
            return status;
        }

        public void Stop(string serviceName, bool withDependencies = false)
        {
            // Converts the string to a naming-service name and follows the same
            // transaction-or-immediate path.
            Stop(CorbaHelpers.StringToCosName(serviceName), withDependencies);
        }

        public void Stop(NameComponent[] name, bool withDependencies = false)
        {
            NameComponent[] serviceName = CorbaHelpers.GetServiceName(name);

            if (_transaction != null && _transaction.TryAddStopOperation(serviceName, withDependencies))
                return;

            _executionManager.ExecuteMethod(
                delegate(garvito.ru.InfraServer.ExecutionManager executionManager)
                {
                    // The remote stop operation is exposed under the name _Stop.
                    executionManager._Stop(serviceName, withDependencies);
                },
                delegate(Exception e)
                {
                    Log.Error("Can't stop service: {0}", CorbaHelpers.CosNameToString(serviceName));
                });
        }

        public void RestartService(NameComponent[] name)
        {
            NameComponent[] serviceName = CorbaHelpers.GetServiceName(name);

            // Restart takes no dependency flag, so only the service name is queued.
            if (_transaction != null && _transaction.TryAddRestartOperation(serviceName))
                return;

            _executionManager.ExecuteMethod(
                delegate(garvito.ru.InfraServer.ExecutionManager executionManager)
                {
                    executionManager.RestartService(serviceName);
                },
                delegate(Exception e)
                {
                    Log.Error("Can't restart service: {0}", CorbaHelpers.CosNameToString(serviceName));
                });
        }

        public void StartApplications()
        {
            // Not routed through the transaction; it always goes straight to the remote manager.
            _executionManager.ExecuteMethod(
                delegate(garvito.ru.InfraServer.ExecutionManager executionManager)
                {
                    executionManager.StartApplications();
                },
                delegate(Exception e)
                {
                    Log.Error("Can't start applications");
                });
        }

        public void StopApplications()
        {
            _executionManager.ExecuteMethod(
                delegate(garvito.ru.InfraServer.ExecutionManager executionManager)
                {
                    executionManager.StopApplications();
                },
                delegate(Exception e)
                {
                    Log.Error("Can't stop applications");
                });
        }

        #endregion
    }
}
