/*
 * Resolves the config manager from the container and immediately wraps its repository in a
 * LocalRepositoryProxy for the given node, transaction and batch loader. Any failure is logged and
 * rethrown, so construction fails.
 */
using ConfiguratorInterface;
using omg.org.CosTrading;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;

namespace GuiClient
{
    public class ConfigManagerNew
    {
        private Robust<garvito.ru.InfraServer.ConfigManager> _configManager;
        private LocalRepositoryProxy _localRepository;

        public ConfigManagerNew(IContainer container, string node, IConfiguartionTransaction transaction, IBatchLoader batchLoader)
        {
            var managerStr = "ConfigManagement/Manager";
            // With an empty node the path stays "ConfigManagement/Manager"; with "n1" it becomes
            // "hosts/n1/ConfigManagement/Manager".
            if (!string.IsNullOrEmpty(node))
            {
                managerStr = string.Format("hosts/{0}/{1}", node, managerStr);
            }
            _configManager =
                new Robust<garvito.ru.InfraServer.ConfigManager>(
                    () => container.FindExternalObject(managerStr) as garvito.ru.InfraServer.ConfigManager);
            _configManager.ExecuteMethod(
                manager => _localRepository = new LocalRepositoryProxy(manager.ConfigRepository(), node, transaction, batchLoader), 
                e =>
                {
                    Log.Error(e);
                    throw e;
                });
            
        }

        internal LocalRepositoryProxy GetLocalRepositoryProxy()
        {
            return _localRepository;
        }

    }
}
