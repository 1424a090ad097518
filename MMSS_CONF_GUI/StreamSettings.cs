/*
 * Settings for one stream. MMFilePlayerConfig.Clone copies these fields one by one, so any new
 * field must be added there too.
 */
namespace MMSS_CONF_GUI
{
	public class StreamSettings
	{
		public int stream_id = 0;
		public string codec_name = "";
		public int decode = 0;
		public string endpoint_name = "";
	}


}
