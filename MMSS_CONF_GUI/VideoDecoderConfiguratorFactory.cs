/*
 * Maps the VideoDecoder object type to a DecoderGUI configurator set up for video sources, reusing
 * the class that serves audio.
 */
using ConfiguratorInterface;

namespace MMSS_CONF_GUI
{
	[ConfiguratorFactoryAttribute(ObjectTypeName="VideoDecoder")]
	public class VideoDecoderConfiguratorFactory : IConfiguratorFactory
	{
		public IConfigurator	CreateConfigurator(IManager mgr,string uid)
		{
			return new DecoderGUI(mgr,uid,SourceType.ST_Video);
		}
	}
}
