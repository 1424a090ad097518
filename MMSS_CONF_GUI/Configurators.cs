/*
 * The configurators the factories of 036 create, whose panels are not in the repo: each is 006's
 * BasicBSConfigurator over its configuration class (FieldsConfigurator shows the fields). The
 * videowall coordinator offers itself with its event supplier (VideowallCoordinator).
 */
using System.Collections.Generic;
using ConfiguratorInterface;

namespace MMSS_CONF_GUI
{
	public class AudioGrabber : FieldsConfigurator<AudioGrabberConfig>
	{
		public AudioGrabber(string uid) : base(null, uid) { }
	}

	public class AudioMonitor : FieldsConfigurator<AudioMonitorConfig>
	{
		public AudioMonitor(IManager mgr, string uid) : base(mgr, uid) { }
	}

	public class AviPlayer : FieldsConfigurator<AviPlayerConfig>
	{
		public AviPlayer(IManager mgr, string uid) : base(mgr, uid) { }
	}

	public class DecoderGUI : FieldsConfigurator<DecoderConfig>
	{
		/// <summary>What the decoder decodes: video or audio.</summary>
		public readonly SourceType Type;

		public DecoderGUI(IManager mgr, string uid, SourceType type) : base(mgr, uid)
		{
			Type = type;
		}
	}

	public class EncoderGUI : FieldsConfigurator<EncoderConfig>
	{
		public EncoderGUI(IManager mgr, string uid) : base(mgr, uid) { }
	}

	public class AudioEncoderGUI : FieldsConfigurator<AudioEncoderConfig>
	{
		public AudioEncoderGUI(IManager mgr, string uid) : base(mgr, uid) { }
	}

	public class MMFilePlayer : FieldsConfigurator<MMFilePlayerConfig>
	{
		public MMFilePlayer(IManager mgr, string uid) : base(mgr, uid) { }
	}

	public class VideoMonitorLinux : FieldsConfigurator<BoostMonitorConfig>
	{
		public VideoMonitorLinux(IManager mgr, string uid) : base(mgr, uid) { }
	}

	public class Videowall : FieldsConfigurator<VideowallConfig>
	{
		public Videowall(IManager mgr, string uid) : base(mgr, uid) { }

		protected override VideowallConfig WindowToConfig(IList<string> dependencies, IList<ServiceOffer> offers, Dictionary<string, int> licensedFeatures)
		{
			offers.Add(new VideowallCoordinator(_uid));
			return base.WindowToConfig(dependencies, offers, licensedFeatures);
		}
	}
}
