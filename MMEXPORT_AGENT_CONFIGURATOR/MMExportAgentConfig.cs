/*
 * The export agent's configuration as MMExportAgentConfigurator edits it: the account the agent
 * runs the export under, the folders images and videos go to, the largest file, the formats and
 * the video codec, quality and frame rate (list positions as the configurator maps them). Kept as
 * a Boost XML archive. The agent offers itself as ExportService, the access point 044's host
 * looks the agent up by (<object>/ExportService).
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ConfiguratorInterface;
using garvito.ngp.Common.Config;

namespace MMEXPORT_AGENT_CONFIGURATOR
{
    public class MMExportAgentConfig : BoostConfig
    {
        [XmlElement("user_name")]
        public string UserName = string.Empty;
        [XmlElement("user_password")]
        public string UserPassword = string.Empty;
        [XmlElement("image_dir")]
        public string ImageDir = string.Empty;
        [XmlElement("video_dir")]
        public string VideoDir = string.Empty;
        [XmlElement("max_file_size")]
        public uint MaxFileSize = 0;
        /// <summary>2 MKV, 3 AVI, 4 EXE.</summary>
        [XmlElement("video_file_format")]
        public int VideoFileFormat = 2;
        /// <summary>0 JPG, 1 PDF.</summary>
        [XmlElement("image_file_format")]
        public int ImageFileFormat = 0;
        /// <summary>"mpeg4", "mjpeg" or empty (the default codec).</summary>
        [XmlElement("video_codec")]
        public string VideoCodec = string.Empty;
        /// <summary>0 best quality ... 6 best size.</summary>
        [XmlElement("video_compression")]
        public int VideoCompression = 3;
        /// <summary>0 every frame, 1 half, 2 quarter, 3 an eighth.</summary>
        [XmlElement("frame_frequency")]
        public int FrameFrequency = 0;

        public void FillOffers(IList<ServiceOffer> offers, IList<string> dependencies)
        {
            Offers.MultimediaExport export = new Offers.MultimediaExport();
            export.id = "ExportService";
            offers.Add(export);
        }
    }
}
