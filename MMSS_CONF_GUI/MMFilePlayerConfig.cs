/*
 * Holds a file player's settings: a path, a play option and a list of per-stream settings, plus a
 * static deep copy of them.
 */
using garvito.ngp.Common.Config;

namespace MMSS_CONF_GUI
{
	public class MMFilePlayerConfig : BoostConfig
	{
		/// <summary>
		/// Copies path and play_option, then makes a new stream array of the same length with a new
		/// StreamSettings for each entry, so changing the copy's streams leaves the source
		/// untouched. It expects config, its streams, their Data and every element to be non-null;
		/// an empty Data gives an empty array.
		/// </summary>
		public static MMFilePlayerConfig Clone(MMFilePlayerConfig config)
		{
			MMFilePlayerConfig copy = new MMFilePlayerConfig();
			copy.path = config.path;
			copy.play_option = config.play_option;
			copy.streams = new BoostVector<StreamSettings>();
			copy.streams.Data = new StreamSettings[config.streams.Data.Length];
			
			for(int i=0;i<config.streams.Data.Length;++i)
			{
				StreamSettings ss = new StreamSettings();
				
				ss.stream_id = config.streams.Data[i].stream_id;
				ss.codec_name = config.streams.Data[i].codec_name;
				ss.decode = config.streams.Data[i].decode;
				ss.endpoint_name = config.streams.Data[i].endpoint_name;
				                           
				copy.streams.Data[i] = ss;
			}
			
			return copy;
		}

		/// <summary>
		/// The defaults of empty path, zero option and empty list apply when nothing else is
		/// assigned.
		/// </summary>
		public string path = "";
		public int play_option = 0;
		public BoostVector<StreamSettings> streams = new BoostVector<StreamSettings>();
	}
}
