/*
 * Serves host speakers as a typed service: new ones come from an AudioNotifierFactory bound to the
 * host, and deletion casts to HostAudioNotifier, so any other IHostSpeaker throws
 * InvalidCastException.
 */
using ConfiguratorInterface;
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class AudioNotifierServiceProvider : TypedServiceProvider<IHostSpeaker>
    {
        public AudioNotifierServiceProvider(Host host) : base(host) { }

        public override IConfigurableFactoryMethod CreateFactoryMethod() { return new AudioNotifierFactory(HostImpl); }

        public override void Delete(IHostSpeaker t) { ((HostAudioNotifier)t).Delete(); }
    }
}
