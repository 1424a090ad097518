/*
 * Wraps a DeviceNodeFactoryParams object as a configurable factory method. Id and Name read and
 * write the display fields of that object, and CreateParameters shows it through a new Settings
 * object. Create hands the same object back to the DeviceNodeServiceProvider that built this
 * factory, so whatever a caller edits through these properties is what the provider uses to build
 * the node.
 */
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;

namespace garvito.ngp.BusinessLayer.Impl
{
    using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
    using garvito.ngp.Common;
    using garvito.ngp.Component;
    internal class DeviceNodeFactory : IConfigurableFactoryMethod
    {
        private readonly DeviceNodeFactoryParams _creatingUnit;
        private readonly DeviceNodeServiceProvider _provider;

        public DeviceNodeFactory(DeviceNodeServiceProvider provider, DeviceNodeFactoryParams unit)
        {
            _provider = GuardBl.ArgumentNotNull(provider, "provider");
            _creatingUnit = GuardBl.ArgumentNotNull(unit, "unit");
        }
        public string Id
        {
            get { return _creatingUnit.DisplayId; }
            set { _creatingUnit.DisplayId = value; }
        }
        public string Name
        {
            get { return _creatingUnit.DisplayName; }
            set { _creatingUnit.DisplayName = value; }
        }
        /// <summary>
        /// ServerId is only stored here and is never passed to the provider.
        /// </summary>
        public string ServerId { get; set; }

        public ISettings CreateParameters
        {
            get { return new Settings(_creatingUnit); }
        }
        public void Create()
        {
            Create(null);
        }
        /// <summary>
        /// Passes null as the name. The provider reads only createParams: the params object comes
        /// first, and the optional callback second.
        /// </summary>
        public void Create(ComponentCreationParameters callback)
        {
            _provider.Create(null, _creatingUnit, callback);
        }
        public UnitCreationFlags CreationFlags
        {
            get { return UnitCreationFlags.CreateOnlyOne; }
        }
    }
}
