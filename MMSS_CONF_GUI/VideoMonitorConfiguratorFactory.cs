/*
 * Builds a VideoMonitorLinux configurator from the manager and uid for objects of the VideoMonitor
 * type.
 */
using ConfiguratorInterface;

namespace MMSS_CONF_GUI
{
	[ConfiguratorFactoryAttribute(ObjectTypeName="VideoMonitor")]
	public class VideoMonitorConfiguratorFactory : IConfiguratorFactory
	{
		public IConfigurator	CreateConfigurator(IManager mgr,string uid)
		{
			return new VideoMonitorLinux(mgr,uid);
		}
	}
}
