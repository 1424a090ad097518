/*
 * Builds an AudioMonitor configurator for objects of the AudioMonitor type, handing it both the
 * manager and the uid.
 */
using ConfiguratorInterface;

namespace MMSS_CONF_GUI
{
	[ConfiguratorFactoryAttribute(ObjectTypeName="AudioMonitor")]
	public class AudioMonitorConfiguratorFactory : IConfiguratorFactory
	{
		public IConfigurator	CreateConfigurator(IManager mgr,string uid)
		{
			return new AudioMonitor(mgr,uid);
		}
	}
}
