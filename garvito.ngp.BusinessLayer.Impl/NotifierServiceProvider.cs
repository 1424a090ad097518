/*
 * Serves notifiers of one fixed type through NotifierFactory, and deletes them by casting to
 * Notifier, which throws for other INotifier implementations.
 */
using ConfiguratorInterface;
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class NotifierServiceProvider : TypedServiceProvider<INotifier>
    {
        private readonly NotifierType _type;

        public NotifierServiceProvider(Host host, NotifierType type) : base(host) { _type = type; }

        public override IConfigurableFactoryMethod CreateFactoryMethod() { return new NotifierFactory(HostImpl, _type); }

        public override void Delete(INotifier t) { ((Notifier)t).Delete(); }
    }
}
