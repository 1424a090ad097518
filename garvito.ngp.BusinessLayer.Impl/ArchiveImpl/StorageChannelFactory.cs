/*
 * Creates StorageChannel instances for one binding, channel and archive. The public constructor
 * plugs in a StorageSourceOfferPropertyValueGetter, and the protected one lets subclasses supply
 * another getter. The origin access point is resolved once at construction and shared by every
 * channel created afterwards.
 */
namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    using global::garvito.ngp.Common;
    using global::garvito.ngp.Common.Logging;

    internal class StorageChannelFactory : ArchiveBindingChannelFactory
    {
        protected SourceOfferPropertyValueGetter OfferPropertyValueGetter
        {
			get;
			private set;
        }

        protected string ChannelAccessPoint { get; set; }

        protected string OriginAccessPoint { get; set; }

        protected string ArchiveName { get; set; }

        protected Host Host { get; set; }

        public StorageChannelFactory(string bindingName, string channelAccessPoint, string archiveName, Host host)
            : this(bindingName, channelAccessPoint, archiveName, host, new StorageSourceOfferPropertyValueGetter(archiveName, channelAccessPoint, host))
        {
        }

        protected StorageChannelFactory(string bindingName, string channelAccessPoint, string archiveName, Host host, SourceOfferPropertyValueGetter propertyValueGetter)
            : base(bindingName)
        {
            Log.Debug("Constructor for <{0}> BindingName<{1}> ChannelAccessPoint<{2}> Archive<{3}>", GetType().Name, bindingName, channelAccessPoint, archiveName);

            OfferPropertyValueGetter = propertyValueGetter.ArgumentNotNull("propertyValueGetter");
            Host = host.ArgumentNotNull("host");
            ArchiveName = archiveName.ArgumentNotNull("archiveName");
			ChannelAccessPoint = channelAccessPoint.ArgumentNotNull("channelAccessPoint");
            // The getter is queried during construction, so it must already be able to answer. Its
            // result is checked with ArgumentNotNull under the name "OriginAccessPoint".
            OriginAccessPoint = propertyValueGetter.GetOriginAccessPoint().ArgumentNotNull("OriginAccessPoint");            
        }

        /// <summary>
        /// Each call builds a new channel from the values captured at construction; nothing is
        /// cached between calls.
        /// </summary>
        public override IArchiveBindingChannel CreateChannel()
        {
            return new StorageChannel(BindingName, ChannelAccessPoint, OriginAccessPoint, ArchiveName, Host);
        }
    }
}
