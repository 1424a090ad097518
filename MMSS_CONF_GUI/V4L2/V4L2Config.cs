/*
 * Holds the settings for a V4L2 grabber, which XML serialization maps to named elements, including
 * a nested video config. The constructor fills defaults, and the umux flag is stored as an integer
 * that two helper methods turn to and from a bool.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using garvito.ngp.Common.Config;
using Grabber_GUI;

namespace MMSS_CONF_GUI.V4L2
{
    public class V4L2Config : BoostConfig
    {
        [XmlElement("device_number")]
        public int nDevice;
        [XmlElement("video_input")]
        public int nInput;
        [XmlElement("need_umux")]
        public int bNeedUmux;
        [XmlElement("mux_channel")]
        public int nMuxChannel;
        [XmlElement("tuner_freq")]
        public long nTunerFreq;
        [XmlElement("access_method")]
        public int eMethod;
        [XmlElement("video")]
        public TVADCGrabberConfig sVideo;

        public V4L2Config()
        {
            nDevice = 0;
            nInput = 0;
            nTunerFreq = 0;
            bNeedUmux = 0;
            // The mux channel defaults to 1, while every other number defaults to 0.
            nMuxChannel = 1;
            eMethod = 0;
            sVideo = new TVADCGrabberConfig();
        }

        /// <summary>
        /// Stores the flag as 1 or 0.
        /// </summary>
        public void SetNeedUmux(bool s)
        {
            if (s == true)
                bNeedUmux = 1;
            else
                bNeedUmux = 0;
        }

        public bool GetNeedUmux()
        {
            // Only exactly 1 reads as true, so any other value loaded from XML, such as 2, reads
            // as false.
            if (bNeedUmux == 1)
                return true;
            else
                return false;
        }
    }
}
