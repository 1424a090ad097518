/*
 * Builds an MMFilePlayer configurator from the manager and uid for objects of the MMFilePlayer
 * type.
 */
using ConfiguratorInterface;
using FileBrowser;

namespace MMSS_CONF_GUI
{
	[ConfiguratorFactoryAttribute(ObjectTypeName="MMFilePlayer")]
	public class MMPlayerConfiguratorFactory : IConfiguratorFactory
	{
		public IConfigurator	CreateConfigurator(IManager mgr,string uid)
		{
			return new MMFilePlayer(mgr,uid);
		}
	}


}
