/*
 * Serves NTP synchronizers as a typed service. It reports whether the shared time/NTPServer.0
 * config part exists, hands out factories bound to itself, adds an NTPService to the host whenever
 * a factory's unit raises Added, and deletes through NTPService.Delete.
 */
using System.Diagnostics.CodeAnalysis;
using Drarerex.Ngp.BusinessLayer;
using Drarerex.CorbaHelpers;
using Drarerex.Ngp.BusinessLayer.ServerAPI;
using ConfiguratorInterface;
using Drarerex.Localization;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using IConfigurable = Drarerex.Ngp.BusinessLayer.Configuration.IConfigurable;
using garvito.ru.InfraServer._New;
using System;
using GuiClient;
using garvito.ngp.Common.Logging;
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class NTPServiceProvider : TypedServiceProvider<INTPSynchronizer>
    {
        public NTPServiceProvider(Host host) : base(host)
        {
            _sharedRepo = new Robust<ConfigRepository>(() => { return ((garvito.ru.InfraServer.SharedDatabaseManager)host.AdminHelper.ResolveObject("SharedDatabaseManagement/Manager")).GetSharedRepository(); });       
        }

        public bool ConfCreated()
        {
            bool isCreated = false;
            // The service counts as created only when the part's version id is non-empty; any
            // repository error is logged at info level and leaves the result false.
            _sharedRepo.ExecuteMethod(repo => { isCreated = repo.GetConfigPart(Common.ObjectName.Parse("time/NTPServer.0").ToCosName(), 0x01).Version.Id != string.Empty; },
                                      e => { Log.Info(e, "{0} Does not exist", "time/NTPServer.0"); });
            return isCreated;
        }

        public override IConfigurableFactoryMethod CreateFactoryMethod()
        {
            return new NTPServiceFactory(HostImpl, this);
        }
        
        public void UnitAdded(object sender, EventArgs e)
        {
            // Each Added event adds another NTPService, so raising it twice puts two entries in
            // the list.
            HostImpl.NTPSynchronizers.Add(new NTPService(HostImpl));
        }
        
        public override void Delete(INTPSynchronizer a)
        {
            ((NTPService)a).Delete();
        }

        private Robust<ConfigRepository> _sharedRepo;
    }
}
