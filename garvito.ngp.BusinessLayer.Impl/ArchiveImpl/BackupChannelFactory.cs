/*
 * Creates backup channels and fixes the reserve source they start with. The first constructor
 * reads it from the RESERVE_SOURCE property through an OnlySampling getter. The second passes
 * reserveSource to a SamplingAndBlocking getter and then takes that getter's ACCESS_POINT value
 * instead. Both values go through ArgumentNotNullOrEmpty before CreateChannel passes them to
 * BackupChannel.
 */
using ConfiguratorInterface;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings;
using garvito.ngp.Common;
using garvito.ru.InfraServer;

using MMSBC = MMSTORAGE_CONFIGURATOR;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    internal class BackupChannelFactory : StorageChannelFactory
    {
        #region PROPERTIES
        /// <summary>
        /// The reserve source name given to every channel this factory creates.
        /// </summary>
        protected string ReserveSource { get; set; } 
        #endregion
        public BackupChannelFactory(
            string bindingName,
            string channelAccessPoint,
            string archiveName,
            Host host
            )
            : base(bindingName,
                   channelAccessPoint,
                   archiveName,
                   host,
                   new OnlySamplingBackupSourceOfferPropertyValueGetter(archiveName, channelAccessPoint, host)
                   )
        {
            ReserveSource =
                OfferPropertyValueGetter.GetPropertyValue(OffersPropertyNames.PropertyName.RESERVE_SOURCE).
                                         ArgumentNotNullOrEmpty("ReserveSource");
        }

        public BackupChannelFactory(string bindingName,
                                    string reserveSource,
                                    string channelAccessPoint,
                                    string archiveName,
                                    Host host)
            : base(bindingName,
                   channelAccessPoint,
                   archiveName,
                   host,
                   new SamplingAndBlockingBackupSourceOfferPropertyValueGetter(reserveSource, channelAccessPoint, host)
                   )
        {
            // The reserveSource argument itself is not stored; ReserveSource becomes the access
            // point that the getter reports.
            ReserveSource =
                OfferPropertyValueGetter.GetPropertyValue(OffersPropertyNames.PropertyName.ACCESS_POINT).
                                         ArgumentNotNullOrEmpty("ReserveSource as AccessPoint");
        }

        public override IArchiveBindingChannel CreateChannel()
        {
            // Each call builds a new channel, and that channel's constructor already runs Update
            // against the trading service.
            return new BackupChannel(
                BindingName,
                ReserveSource,
                ChannelAccessPoint,
                OriginAccessPoint,
                ArchiveName,
                Host
                );
        }
    }
}
