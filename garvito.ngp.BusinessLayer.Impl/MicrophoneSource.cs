/*
 * Creates a media source that passes origin as both of its first two base arguments, with "audio"
 * as the third.
 */
namespace garvito.ngp.BusinessLayer.Impl
{

    internal class MicrophoneSource: MediaSourceImpl
    {
        public MicrophoneSource(Host host, string origin) : base(host, origin, origin, "audio")
        {
        }
    }
}
