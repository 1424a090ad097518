/*
 * Maps the AudioDecoder object type to a DecoderGUI configurator set up for audio sources, passing
 * on the manager and uid.
 */
using ConfiguratorInterface;

namespace MMSS_CONF_GUI
{
	[ConfiguratorFactoryAttribute(ObjectTypeName="AudioDecoder")]
	public class AudioDecoderConfiguratorFactory : IConfiguratorFactory
	{
		public IConfigurator	CreateConfigurator(IManager mgr,string uid)
		{
			return new DecoderGUI(mgr,uid,SourceType.ST_Audio);
		}
	}
}
