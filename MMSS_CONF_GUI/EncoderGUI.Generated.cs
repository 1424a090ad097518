/*
 * Video encoder settings stored as XML, with the codec and preset choices kept as enums.
 */
using ConfiguratorInterface;
using garvito.ngp.Common.Config;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace MMSS_CONF_GUI
{
	public class EncoderConfig : BoostConfig
	{
		/// <summary>
		/// The XmlEnum names make each codec serialize as its number, so MPEG4 is written as 1
		/// rather than as its member name.
		/// </summary>
		public enum CodecEnum
		{
			[XmlEnum(Name = "0")] WXWL = 0,
			[XmlEnum(Name = "1")] MPEG4 = 1,
			[XmlEnum(Name = "2")] MJPEG = 2,
		};

		/// <summary>
		/// Presets also serialize as digits, so the default Normal is written as 3.
		/// </summary>
		public enum PresetEnum
		{
			[XmlEnum(Name = "0")] BestQuality = 0,
			[XmlEnum(Name = "1")] FineQuality = 1,
			[XmlEnum(Name = "2")] GoodQuality = 2,
			[XmlEnum(Name = "3")] Normal = 3,
			[XmlEnum(Name = "4")] SmallSize = 4,
			[XmlEnum(Name = "5")] TinySize = 5,
			[XmlEnum(Name = "6")] BestSize = 6,
		};

		[XmlElement("source")]
		public string source = string.Empty;

		[XmlElement("codec")]
		public CodecEnum codec = CodecEnum.WXWL;

		[XmlElement("preset")]
		public PresetEnum preset = PresetEnum.Normal;

		[XmlElement("width")]
		public short width = 0;

		[XmlElement("height")]
		public short height = 0;
	}
}
