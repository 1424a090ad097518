/*
 * Serves the old Configuration interface for a single named service by delegating to a
 * WrappedConfigRepository reached through a Robust wrapper. Reads fetch the packet or only its
 * meta part and convert the new structures into the old ones. Writes build one changeset from the
 * main document, meta and optional offers, commit it, and hand the new version id back through the
 * revision info. Tag calls throw NotSupportedException. Revision enumeration returns empty arrays,
 * and the by-revision reads ignore the revision and return current data. Converter does the
 * field-by-field translation between old and new meta and offer structures in both directions.
 */
using System;
using System.Linq;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;

namespace GuiClient
{
    /// <summary>
    /// новая реализация для обращения к конфигурационному репозиторию, возвращающая данные из локального репозитория
    /// </summary>
    internal class ConfigurationNew : garvito.ru.InfraServer.Configuration, IIdlEntity
    {
        /// <summary>
        /// Service name that every read and write of this object targets.
        /// </summary>
        private NameComponent[] _nameLocal;
        /// <summary>
        /// All repository access goes through this wrapper's ExecuteMethod, which takes the call
        /// and an error handler.
        /// </summary>
        private Robust<WrappedConfigRepository> _repo;

        public void TagCurrent(string sTagName)
        {
            throw new NotSupportedException("Tag functionality is not supported for GuiClient");
        }

        public void TagRevision(string sTagName, RevisionInfo theRevisionInfo)
        {
            throw new NotSupportedException("Tag functionality is not supported for GuiClient");
        }

        public MetaConfig GetMetaConfigByTag(string sTag, out RevisionInfo theRevisionInfo)
        {
            throw new NotSupportedException("Tag functionality is not supported for GuiClient");
        }

        public void GetConfigDocumentByTag(string sTag, out SMainConfig theConfigDocument, out RevisionInfo theRevisionInfo)
        {
            throw new NotSupportedException("Tag functionality is not supported for GuiClient");
        }

        public ConfigurationNew(NameComponent[] nameLocal, Robust<WrappedConfigRepository> repo)
        {
            _nameLocal = nameLocal;
            _repo = repo;
        }

        public ConfigurationNew(ObjectName name, IContainer container, ConfiguratorInterface.IConfiguartionTransaction transaction, ConfiguratorInterface.IBatchLoader batchLoader)
        {
            _nameLocal = name.ToCosName();
            // Instead of an existing proxy, supplies a factory that gets the local repository
            // proxy from a ConfigManagerNew built for the name's parent object.
            _repo = new Robust<WrappedConfigRepository>(() =>
            {
                var rm = new ConfigManagerNew(container, name.ObjectParent, transaction, batchLoader);
                return rm.GetLocalRepositoryProxy();
            });
        }

        /// <summary>
        /// No revision history is kept here, so the result is empty whatever the limit.
        /// </summary>
        public RevisionInfo[] EnumerateRevisions(int nMaxRevisions)
        {
            return new RevisionInfo[] {};
        }

        public TagInfo[] EnumerateTags(int nMaxRecords)
        {
            return new TagInfo[] {};
        }

        /// <summary>
        /// Reads the whole packet. TRANSIENT errors are rethrown unchanged and any other error
        /// becomes Failure. If the result handler never runs, packet stays Empty. The returned
        /// revision carries the packet's version id.
        /// </summary>
        public void GetConfigDocument(out SMainConfig theConfigDocument, out RevisionInfo theRevisionInfo)
        {
            SConfigPacket packet = ConfigPacket.Empty();
            _repo.ExecuteMethod(
                repo => repo.GetConfig(_nameLocal),
                configPacket => packet = configPacket,
                e =>
                {
                    if (e is omg.org.CORBA.TRANSIENT)
			            throw e;
                    throw new garvito.ru.InfraServer.Failure();
                });
            theConfigDocument = packet.Main;
            theRevisionInfo = new RevisionInfo(0, packet.Version.Id);
        }

        /// <summary>
        /// The requested revision is ignored and the current document is returned.
        /// </summary>
        public void GetConfigDocumentByRevision(RevisionInfo theRevisionInfo, out SMainConfig theConfigDocument)
        {
            RevisionInfo rr;
            GetConfigDocument(out theConfigDocument, out rr);
        }
        
        /// <summary>
        /// Requests only the meta part. Any error is turned into Failure, and the revision returned
        /// is always 0 with an empty id.
        /// </summary>
        public MetaConfig GetMetaConfig(out RevisionInfo revisionInfo)
        {
            SConfigPacket packet = ConfigPacket.Empty();
            _repo.ExecuteMethod(
                repo =>
                {
                    packet = repo.GetConfigPart(_nameLocal, (int)EConfigPacketMask.CPM_META);
                },
                e =>
                {
                    throw new garvito.ru.InfraServer.Failure();
                });

            revisionInfo = new RevisionInfo(0, string.Empty);

            // если контфига нет, возвращаем пустошняк
            MetaConfig metaConfig = new MetaConfig();

            // если конфиг есть (маску проверяем нахуй)
            // конвертируем его в старый формат
            if ((packet.Mask & (int)EConfigPacketMask.CPM_META) != 0)
            {
                Converter.Convert(packet.Meta, ref metaConfig);
            }
            return metaConfig;
        }

        public MetaConfig GetMetaConfigByRevision(RevisionInfo theRevisionInfo)
        {
            garvito.ru.InfraServer.RevisionInfo revInfo;
            // Like the document read, this ignores the revision and returns current meta.
            return GetMetaConfig(out revInfo);
        }

        public void PutConfigDocument(SMainConfig configDocument,
            MetaConfig metaConfig, OfferInfo[] offers, ref RevisionInfo revInfo)
        {
            // The version is read before the call so the lambda can both put it into the packet
            // and overwrite it with the committed one.
            var version = revInfo.sTimestamp;
            try
            {
                _repo.ExecuteMethod(
                    repo =>
                    {
                        var oldPacket = repo.Current;
                        var newPacket = ConfigPacket.Empty();
                        // Main and meta are always written together. Offers join the mask only
                        // when they are given, and a null list never reaches Converter's foreach.
                        newPacket.Mask = (int) (EConfigPacketMask.CPM_MAIN | EConfigPacketMask.CPM_META);
                        newPacket.ServiceName = _nameLocal;
                        newPacket.Main = configDocument;
                        // Если не дописывать это, то запись конфига ломает LicServer.
                        // Во время бутстрапа LicServer явно сохраняет
                        // значения параметров MAJOR и MINOR в своём конфиге. Если при последующем
                        // обновлении (например, для установки значения ID) эти параметры затереть, то
                        // всё ломается напрочь
                        newPacket.Version.Id = version;
                        Converter.Convert(metaConfig, ref newPacket.Meta);
                        if (offers != null)
                        {
                            newPacket.Mask |= (int) EConfigPacketMask.CPM_OFFERS;
                            Converter.Convert(offers, out newPacket.Offers);
                        }
                        var changeset = new SChangeSet();
                        changeset.Created = new SConfigPacket[] {};
                        // An unused startup type turns the write into removal of the packet
                        // instead of a modification.
                        if (metaConfig.eStartupType == StartupType.STARTUP_UNUSED)
                        {
                            configDocument = new SMainConfig();
                            changeset.Modified = new SConfigPacket[] {};
                            changeset.Removed = new[] {newPacket};
                        }
                        else
                        {
                            changeset.Modified = new[] {newPacket};
                            changeset.Removed = new SConfigPacket[] {};
                        }

                        // The new version comes from the first changed packet of the commit
                        // result, so ChangedPackets must hold at least one entry or the indexing
                        // throws. It is copied into revInfo only after ExecuteMethod returns.
                        version = repo.Commit(changeset, string.Empty).ChangedPackets[0].Version.Id;
                    },
                    e =>
                    {
						// Writes pass every error through unchanged, unlike the reads, which map
						// errors to Failure.
						throw e;
                    });
                revInfo.sTimestamp = version;

            }
            catch
            {
                throw;
            }
            
        }
    }

    /// <summary>
    /// реализация конвертера, который переводит старые структуры к новым и обратно
    /// </summary>
    public class Converter
    {
        /// <summary>
        /// Old to new meta. Startup types other than auto and manual become SuTUnused. Log streams,
        /// access control and group membership are set empty rather than copied. Licensed features
        /// are copied only when present; otherwise rhs keeps its own.
        /// </summary>
        public static void Convert(MetaConfig lhs, ref SMetaConfig rhs)
        {
            rhs.Dependencies = lhs.theDependencies;

            switch (lhs.eStartupType)
            {
                case garvito.ru.InfraServer.StartupType.STARTUP_AUTO:
                    rhs.StartupType = EStartupType.SuTAuto;
                    break;
                case garvito.ru.InfraServer.StartupType.STARTUP_MANUAL:
                    rhs.StartupType = EStartupType.SuTManual;
                    break;
                default:
                    rhs.StartupType = EStartupType.SuTUnused;
                    break;
            }

            rhs.FriendlyName.ShortForm = lhs.name.ShortForm;
            rhs.FriendlyName.LongForm = lhs.name.LongForm;

            rhs.LogInheritance = lhs.nLogInheritance;
            rhs.LauncherId = lhs.sLauncherID;
            rhs.LogStreams = new SLogStream[] {};

			if (lhs.licensedFeatures != null )
			{
				var olf = new garvito.ru.InfraServer._New.SLicensedFeature[lhs.licensedFeatures.Length];
				for (int i = 0; i < lhs.licensedFeatures.Length; i++)
				{
					olf[i] = new garvito.ru.InfraServer._New.SLicensedFeature(lhs.licensedFeatures[i].Name, lhs.licensedFeatures[i].Count);
				}
				rhs.LicensedFeatures = olf;
			}
            rhs.AccessControlList = new SPermission[] {};
            rhs.GroupMembershipList = new string[] {};
        }

        /// <summary>
        /// New to old meta, with the reverse startup mapping. Anything but auto or manual becomes
        /// STARTUP_DISABLED, so an old STARTUP_UNUSED goes to SuTUnused and comes back as
        /// STARTUP_DISABLED. Log streams are emptied, and licensed features are copied only when
        /// present.
        /// </summary>
        public static void Convert(SMetaConfig lhs, ref MetaConfig rhs)
        {
            rhs.theDependencies = lhs.Dependencies;

            switch (lhs.StartupType)
            {
                case EStartupType.SuTAuto:
                    rhs.eStartupType = StartupType.STARTUP_AUTO;
                    break;
                case EStartupType.SuTManual:
                    rhs.eStartupType = StartupType.STARTUP_MANUAL;
                    break;
                default:
                    rhs.eStartupType = StartupType.STARTUP_DISABLED;
                    break;
            }

            rhs.name.LongForm = lhs.FriendlyName.LongForm;
            rhs.name.ShortForm = lhs.FriendlyName.ShortForm;

            rhs.nLogInheritance = lhs.LogInheritance;
            rhs.sLauncherID = lhs.LauncherId;
            rhs.theLogStreams = new LogStreamInfo[] {};

			if(lhs.LicensedFeatures != null)
			{
				garvito.ru.InfraServer.SLicensedFeature[] olf = new garvito.ru.InfraServer.SLicensedFeature[lhs.LicensedFeatures.Length];
				for (int i = 0; i < olf.Length; i++)
				{
					olf[i] = new garvito.ru.InfraServer.SLicensedFeature(lhs.LicensedFeatures[i].Name, lhs.LicensedFeatures[i].Count);
				}
				rhs.licensedFeatures = olf;
			}
        }

        /// <summary>
        /// Copies each offer's interface, name and properties into a new SOffer. lhs must not be
        /// null, because foreach enumerates it directly.
        /// </summary>
        public static void Convert(System.Collections.Generic.IEnumerable<garvito.ru.InfraServer.OfferInfo> lhs,
            out SOffer[] rhs)
        {
            var list = new System.Collections.Generic.List<SOffer>();
            foreach (garvito.ru.InfraServer.OfferInfo entry in lhs)
            {
                SOffer newOffer = new SOffer();
                newOffer.InterfaceName = entry.offerInterface;
                newOffer.Name = entry.offerName;
                newOffer.Properties = entry.props;

                list.Add(newOffer);
            }
            rhs = list.ToArray();
        }

        public static void Convert(System.Collections.Generic.IEnumerable<SOffer> lhs,
            ref garvito.ru.InfraServer.OfferInfo[] rhs)
        {
            var list = new System.Collections.Generic.List<garvito.ru.InfraServer.OfferInfo>();
            foreach (var entry in lhs)
            {
                // The old constructor takes the name before the interface name, the reverse of the
                // field order used above.
                list.Add(new garvito.ru.InfraServer.OfferInfo(entry.Name, entry.InterfaceName, entry.Properties));
            }

            rhs = list.ToArray();
        }
    }
}
