/*
 * Single entry point for administration code: the configuration container and repository, deletion
 * of objects by structured or string name, service start and stop through ExecutionManager,
 * batched configuration changes through Transaction, and the batch loader.
 */
using omg.org.CosNaming;

using garvito.ngp.Common;
using garvito.ru.InfraServer._New;
using garvito.ru.InfraServer;
using garvito.ru.HostAgentComponent;
using garvito.ru.Common;
using garvito.ngp.Component;
using System.Windows.Forms;

namespace ConfiguratorInterface
{
    public interface IAdminHelper
    {
        IContainer ConfigContainer { get; }

        void DeleteObject(NameComponent[] theName);
        void DeleteObject(string name);

        Robust<garvito.ru.InfraServer._New.ConfigRepository> ConfigRepository { get; }

        IExecutionManager ExecutionManager { get; }

        IConfiguartionTransaction Transaction { get; }

        IBatchLoader BatchLoader { get; }
    }
}
