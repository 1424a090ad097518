/*
 * Resolution and frame rate for video streaming. Setting ResolutionStr also parses it into
 * Resolution, but setting Resolution directly leaves ResolutionStr unchanged.
 */
using System.Text.RegularExpressions;
using System.Drawing;

namespace garvito.ngp.BusinessLayer
{
    public struct VideoSteamingDetails
    {
        public Size Resolution;
        private string _resolutionStr;
        public string ResolutionStr
        {
            get { return _resolutionStr; }
            set { _resolutionStr = value; Resolution = parseResolution(value); }
        }
        public int Framerate;

        private static Size parseResolution(string s)
        {
            // Takes the first "WxH" match anywhere in the text, allowing spaces around the x, so
            // "res 1920 x 1080p" gives 1920 by 1080. No match gives 0 by 0, and null throws
            // ArgumentNullException.
            var m = Regex.Match(s, @"([0-9]+)\s*x\s*([0-9]+)");
            if (m.Success)
            {
                return new Size(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
            }
            else
            {
                return new Size(0, 0);
            }
        }

    }
}
