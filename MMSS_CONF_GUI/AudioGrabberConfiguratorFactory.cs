/*
 * Builds an AudioGrabber configurator for the AudioGrabber object type; only the uid is passed on,
 * and the manager goes unused.
 */
using ConfiguratorInterface;

namespace MMSS_CONF_GUI
{
	[ConfiguratorFactoryAttribute(ObjectTypeName="AudioGrabber")]
	public class AudioGrabberConfiguratorFactory : IConfiguratorFactory
	{
		public IConfigurator	CreateConfigurator(IManager mgr,string uid)
		{
			return new AudioGrabber(uid);
		}
	}
}
