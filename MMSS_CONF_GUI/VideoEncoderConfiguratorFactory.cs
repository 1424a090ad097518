/*
 * Builds an EncoderGUI configurator from the manager and uid for objects of the VideoEncoder type.
 */
using ConfiguratorInterface;

namespace MMSS_CONF_GUI
{
	[ConfiguratorFactoryAttribute(ObjectTypeName="VideoEncoder")]
	public class VideoEncoderConfiguratorFactory : IConfiguratorFactory
	{
		public IConfigurator	CreateConfigurator(IManager mgr,string uid)
		{
			return new EncoderGUI(mgr,uid);
		}
	}
}
