/*
 * Reads and writes a shared configuration stored under a fixed name in the shared repository
 * obtained through the admin helper. While a transaction exists, reads prefer a pending "admin"
 * change set for this config. Writes are queued into the transaction only when single-commit mode
 * is activated; otherwise both reads and writes fall through to the base helper. The config
 * travels as serialized XML in the packet's main section. Its MacroACL map travels separately as
 * permission entries in the packet metadata.
 */
using garvito.ngp.Common;
using garvito.ngp.Common.Config;
using omg.org.CosNaming;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using CommonNotification;
using ConfiguratorInterface;
using omg.org.CosTrading;
using ConfigRepository = garvito.ru.InfraServer._New.ConfigRepository;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class SharedConfigHelper : ConfigHelper<SharedConfig>
    {
        private const string CONFIG_NAME_STR = "LANRINIXIP/NvrLogic.0";

        private IAdminClientHelper _adminHelper;

        public SharedConfigHelper(ActiveConsumerFactory consumerFactory, IAdminClientHelper adminHelper) :
            base(adminHelper.Node, consumerFactory, GetRepo(adminHelper))
        {
            _adminHelper = adminHelper;
        }

        /// <summary>
        /// Test constructor: events come from the given ConsumerTester instead of a consumer
        /// factory.
        /// </summary>
        internal SharedConfigHelper(IAdminClientHelper adminHelper, ConsumerTester tester) :
            base(adminHelper, GetRepo(adminHelper), tester)
        { 
            _adminHelper = adminHelper;
        }        

        public override void GetConfig(out SharedConfig config)
        {
            SConfigPacket packet;
            // The revision is taken from the pending packet's version so that a later SetConfig
            // carries it back.
            if(_adminHelper.Transaction != null && _adminHelper.Transaction.TryGetSharedChangeSet("admin", ConfigCosName, out packet))
            {
                Convert(packet, out config);
                config.Revision = packet.Version.Id;
            }
            else
            {
                base.GetConfig(out config);
            }
        }

        public override void SetConfig(SharedConfig config, bool silently = false)
        {
            // An existing transaction alone is not enough; without single-commit mode the write
            // goes straight through the base helper.
            if(_adminHelper.Transaction != null && _adminHelper.Transaction.IsSingleCommitTransactionActivated)
            {
                SConfigPacket packet = GuiClient.ConfigPacket.Empty();
                packet.ServiceName = ConfigCosName;
                packet.Mask = ConfigMask;
                packet.Version.Id = config.Revision;
                Convert(config, ref packet);
                SChangeSet changeSet = new SChangeSet(new SConfigPacket[0], new[] { packet }, new SConfigPacket[0]);
                _adminHelper.Transaction.TryAddSharedChangeSet("admin", changeSet);
            }
            else
            {
                base.SetConfig(config, silently);
            }
        }

        public static NameComponent[] GetConfigName()
        {
            return CorbaHelpers.StringToCosName(CONFIG_NAME_STR);
        }

        protected override string ConfigName
        {
            get { return CONFIG_NAME_STR; }
        }

        protected override int ConfigMask
        {
            get
            {
                return 0x1 | 0x2; // 0x3
            }
        }

        protected override void Convert(SharedConfig src, ref SConfigPacket dst)
        {
            using (var memoryStream = new MemoryStream())
            {
                src.Serialize(memoryStream);
                dst.Main = new SMainConfig("text/xml", "utf-8", memoryStream.ToArray());
            }
            // The metadata is reset to an empty one and only the access list is filled in, so any
            // earlier metadata in dst is dropped.
            dst.Meta = GuiClient.ConfigPacket.Empty().Meta;
            List<SPermission> permissions = new List<SPermission>();
            // Each (operation, facility) tuple becomes its own entry: a role with two tuples
            // yields two permissions sharing that role id, each with an empty fourth field.
            foreach (var pair in src.NvrLogic.MacroACL)
            {
                foreach (var tuple in pair.Value)
                {
                    permissions.Add(new SPermission(pair.Key.ToString(), tuple.Item1.ToString(), tuple.Item2.ToString(), string.Empty));
                }
            }
            dst.Meta.AccessControlList = permissions.ToArray();
        }


        protected override void Convert(SConfigPacket src, out SharedConfig dst)
        {
            using (Stream sourceStream = new MemoryStream(src.Main.Data))
            {
                dst = BoostConfig.Deserialize<SharedConfig>(sourceStream);
                sourceStream.Close();
            }
            var g = src.Meta.AccessControlList.GroupBy(k => new Guid(k.roleId));
            // MacroACL is cleared first, so whatever the XML held for it is replaced entirely by
            // the metadata. A role with an empty tuple list produced no permissions, so it does
            // not come back after a round trip.
            dst.NvrLogic.MacroACL.Clear();
            foreach (var pair in g)
            {
                dst.NvrLogic.MacroACL.Add(pair.Key, pair.Select(v => Tuple.Create(new Guid(v.operationId), new Guid(v.facility))).ToList());
            }
        }

        private static Robust<ConfigRepository> GetRepo(IAdminClientHelper adminHelper)
        {
            // The repository is supplied as a lambda that resolves the manager by name and asks it
            // for the shared repository; when the lambda runs is up to Robust.
            return new Robust<ConfigRepository>(() =>
            {
                var sharedDatabase = (SharedDatabaseManager)adminHelper.ResolveObject("SharedDatabaseManagement/Manager");
                return sharedDatabase.GetSharedRepository();
            });
        }
    }
}
