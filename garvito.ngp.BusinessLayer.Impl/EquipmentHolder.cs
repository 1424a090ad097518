/*
 * Groups six device registries (grabber channels, microphones, speakers, telemetry, rays, relays)
 * behind one holder. Each registry is reachable through a virtual property or by type through
 * GetService and GetProvider<T>. GetService reads the properties rather than the fields, so a
 * subclass override changes both paths at once. HostEquipmentHolder uses this to take its speakers
 * from a Host.
 */
using System;
using System.ComponentModel;

namespace garvito.ngp.BusinessLayer.Impl
{
    class EquipmentHolder : IEquipmentHolder
    {
        /// <summary>
        /// Each registry is created with the holder and is never reassigned here, so a property
        /// returns the same instance on every read.
        /// </summary>
        private TypedServiceProvider<IGrabberChannel> _videoChannels
            = new TypedServiceProvider<IGrabberChannel>();
        private TypedServiceProvider<IMicrophone> _microphones
            = new TypedServiceProvider<IMicrophone>();
        private TypedServiceProvider<ISpeaker> _speakers
            = new TypedServiceProvider<ISpeaker>();
        private TypedServiceProvider<ITelemetry> _ptzs
            = new TypedServiceProvider<ITelemetry>();
        private TypedServiceProvider<IRay> _rays
            = new TypedServiceProvider<IRay>();
        private TypedServiceProvider<IRelay> _relays
            = new TypedServiceProvider<IRelay>();

        #region IEquipmentHolder Members

        public virtual ITypedServiceProvider<IGrabberChannel> VideoChannels
        {
            get { return _videoChannels; }
        }

        public virtual ITypedServiceProvider<IMicrophone> Microphones
        {
            get { return _microphones; }
        }

        public virtual ITypedServiceProvider<ISpeaker> Speakers
        {
            get { return _speakers; }
        }

        public virtual ITypedServiceProvider<ITelemetry> PTZs
        {
            get { return _ptzs; }
        }

        public virtual ITypedServiceProvider<IRay> Rays
        {
            get { return _rays; }
        }

        public virtual ITypedServiceProvider<IRelay> Relays
        {
            get { return _relays; }
        }

        #endregion

        #region IServiceProvider Members

        /// <summary>
        /// Matches only the exact closed type, e.g. ITypedServiceProvider&lt;IRelay&gt; gives
        /// Relays; any other type, null included, falls through to null.
        /// </summary>
        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(ITypedServiceProvider<IGrabberChannel>))
                return VideoChannels;
            if (serviceType == typeof(ITypedServiceProvider<IMicrophone>))
                return Microphones;
            if (serviceType == typeof(ITypedServiceProvider<ISpeaker>))
                return Speakers;
            if (serviceType == typeof(ITypedServiceProvider<ITelemetry>))
                return PTZs;
            if (serviceType == typeof(ITypedServiceProvider<IRay>))
                return Rays;
            if (serviceType == typeof(ITypedServiceProvider<IRelay>))
                return Relays;
            return null;
        }

        #endregion

        #region ITypedServiceProvider Members

        /// <summary>
        /// Goes through GetService, so for a T outside the six kinds the result is null, not an
        /// exception.
        /// </summary>
        public ITypedServiceProvider<T> GetProvider<T>() where T : IComponent
        {
            return GetService(typeof(ITypedServiceProvider<T>)) as ITypedServiceProvider<T>;
        }

        #endregion
    }

    class HostEquipmentHolder : EquipmentHolder
    {
        private Host _host;

        /// <summary>
        /// The host is stored without a check; Speakers dereferences it on each read, so a null
        /// host fails only then.
        /// </summary>
        public HostEquipmentHolder(Host host)
        {
            _host = host;
        }

        /// <summary>
        /// GetService and GetProvider&lt;ISpeaker&gt;() also return the host's AudioNotifiers,
        /// because both read this virtual property.
        /// </summary>
        public override ITypedServiceProvider<ISpeaker> Speakers
        {
            get
            {
                return _host.AudioNotifiers;
            }
        }
    }
}
