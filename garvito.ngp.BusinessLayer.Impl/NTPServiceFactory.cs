/*
 * Creates the NTP service unit on demand. Reading CreateParameters builds a new unit, marks it
 * dirty, and hooks the provider's UnitAdded handler to its Added event, which is how the provider
 * registers an NTPService with the host. Create saves the unit, so CreateParameters must be read
 * first or Unit is null.
 */
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.ServerAPI;
using garvito.ngp.Common;
using Drarerex.Ngp.BusinessLayer;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using ConfiguratorInterface;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class NTPServiceFactory : IConfigurableFactoryMethod
    {
        private readonly Host _host;
        private readonly NTPServiceProvider _provider;

        public NTPServiceUnit Unit { get; set; }

        public NTPServiceFactory(Host host, NTPServiceProvider provider)
        {
            _host = host;
            _provider = provider;
        }

        public string Name { get; set; }

        public string Id { get; set; }

        public string ServerId { get; set; }

        public ISettings CreateParameters
        {
            get
            {
                Unit = new NTPServiceUnit(_host.AdminHelper, true);
                Unit.SetDirty();
                Unit.Added += _provider.UnitAdded;
                return new Settings(Unit);
            }
        }

        public void Create()
        {
            Unit.Save();
        }

        public void Create(ComponentCreationParameters callback)
        {
            // The callback is ignored here; no creation parameters are reported.
            Create();
        }

        public UnitCreationFlags CreationFlags
        {
            get { return UnitCreationFlags.PersistAfterCreation; }
        }
    }
}
