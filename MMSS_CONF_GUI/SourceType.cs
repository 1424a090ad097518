/*
 * Lists the kinds of media source: video, audio or unknown.
 */
namespace MMSS_CONF_GUI
{
    public enum SourceType
    {
        ST_Video,
        ST_Audio,
        ST_Unknown
    }
}
