/*
 * Represents the host's time synchronizer service, a component at hosts/<host>/TimeSynchronizer.0
 * backed by an NTPServiceUnit. Delete removes the shared time/NTPServer.0 config part by
 * committing a change set that carries a packet with the part's current version. If deletion
 * succeeds, the service removes itself from the host's NTPSynchronizers list. Any failure is
 * logged and rethrown as DbError.
 */
using System;
using System.Collections.Generic;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using ConfiguratorInterface;
using garvito.ngp.Common;
using garvito.ru.InfraServer._New;
using GuiClient;
using garvito.ngp.Common.Logging;


namespace garvito.ngp.BusinessLayer.Impl
{
    internal class NTPService : ServiceComponent<NTPServiceUnit>, INTPSynchronizer
    {
        public NTPService(Host host)
            : base(host, "hosts/" + host.Name + "/TimeSynchronizer.0", new Common.Lazy<NTPServiceUnit>(() => { return new NTPServiceUnit(host.AdminHelper, false); }))
        {
            // The shared repository comes from the manager resolved by name, and Robust runs each
            // call with an error callback.
            _sharedRepo = new Robust<ConfigRepository>(() => { return ((garvito.ru.InfraServer.SharedDatabaseManager)host.AdminHelper.ResolveObject("SharedDatabaseManagement/Manager")).GetSharedRepository(); });
            this.IsActivated = true;
        }

        public void Delete()
        {
            try
            {
                var serviceName = Common.ObjectName.Parse("time/NTPServer.0");
                bool deleteFailed = false;
                try
                {
                    // The error callback flags failure only for errors other than XNotFound, so a
                    // part that is already gone counts as deleted; every error is logged either
                    // way.
                    _sharedRepo.ExecuteMethod(repo =>
                    {
                        var configPart = ConfigPacket.Empty();
                        configPart.ServiceName = serviceName.ToCosName();
                        configPart.Mask = 0x01;
                        // The current version of the part is put into the packet, which is then
                        // committed as the only entry of the change set's third array.
                        configPart.Version = repo.GetConfigPart(serviceName.ToCosName(), 0x01).Version;
                        repo.Commit(new garvito.ru.InfraServer._New.SChangeSet(new garvito.ru.InfraServer._New.SConfigPacket[0], new garvito.ru.InfraServer._New.SConfigPacket[0], new garvito.ru.InfraServer._New.SConfigPacket[] { configPart }), string.Format("Remove service {0}", "time/NTPServer.0".ToString()));
                    }, 
                    e => { deleteFailed = !(e is garvito.ru.InfraServer._New.ConfigRepository_package.XNotFound); Log.Error(e, "Can't delete object: {0}", "time/NTPServer.0"); });
                }
                catch (garvito.ru.InfraServer.Failure e)
                {
                    // A Failure escaping the call is only logged, as if another client had already
                    // deleted the service.
                    Log.Error(e, "Possible {0} was deleted by other client.", serviceName.ToString());
                }
                if (deleteFailed)
                    throw new DbError(string.Format("Can't delete object: {0}", "time/NTPServer.0"));
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw new DbError(e.Message);
            }

            // This is reached only when nothing threw, so a failed delete leaves the service in
            // the host's list.
            HostImpl.NTPSynchronizers.Remove(this);
        }

        /// <summary>
        /// The override is empty, so nothing happens when this service's configuration is removed.
        /// </summary>
        protected override void OnConfigurationRemoved()
        {
        }

        private Robust<ConfigRepository> _sharedRepo;
        
    }
}
