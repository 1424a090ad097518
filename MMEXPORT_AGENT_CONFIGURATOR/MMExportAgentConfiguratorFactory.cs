using ConfiguratorInterface;

namespace MMEXPORT_AGENT_CONFIGURATOR
{
    [ConfiguratorFactory(ObjectTypeName = "MMExportAgent")]
    public class MMExportAgentConfiguratorFactory : IConfiguratorFactory
    {
        public IConfigurator CreateConfigurator(IManager mgr, string uid)
        {
            return new MMExportAgentConfigurator(mgr, uid);
        }
    }
}
