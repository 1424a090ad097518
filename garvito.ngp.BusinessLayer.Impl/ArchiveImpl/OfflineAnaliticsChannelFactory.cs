/*
 * Creates offline-analytics channels: it gives the base factory an offer getter for this archive
 * and channel, and passes the origin access point to each new OfflineAnaliticsChannel.
 */
using ConfiguratorInterface;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    internal class OfflineAnaliticsChannelFactory : StorageChannelFactory
    {
        public OfflineAnaliticsChannelFactory(string bindingName, string channelAccessPoint, string archiveName, Host host) : 
            base(bindingName, channelAccessPoint, archiveName, host, 
                 new OfflineAnaliticsOfferPropertyValueGetter(archiveName, channelAccessPoint, host)) {}

	    public override IArchiveBindingChannel CreateChannel()
        {
            return new OfflineAnaliticsChannel(BindingName, ChannelAccessPoint, OriginAccessPoint, ArchiveName, Host);
        }
    }
}
