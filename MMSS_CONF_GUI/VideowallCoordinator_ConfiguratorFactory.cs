/*
 * Builds a Videowall configurator from the manager and uid for objects of the VideowallCoordinator
 * type.
 */
using ConfiguratorInterface;

namespace MMSS_CONF_GUI
{
	[ConfiguratorFactoryAttribute(ObjectTypeName="VideowallCoordinator")]
	public class VideowallCoordinator_ConfiguratorFactory : IConfiguratorFactory
	{
		public IConfigurator	CreateConfigurator(IManager mgr,string uid)
		{
			return new Videowall(mgr,uid);
		}
	}
}
