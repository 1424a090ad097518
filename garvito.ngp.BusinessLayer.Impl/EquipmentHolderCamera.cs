/*
 * Holds a camera's component providers, one per component kind, each created empty by the
 * constructor. GetService maps a requested ITypedServiceProvider<T> type to the matching provider
 * by exact type comparison, and GetProvider<T> is a typed wrapper over it. GetContainer chooses
 * where a component belongs: rays and relays go into the collections of their matching IO device
 * channel when one exists, and everything else goes to the holder's own provider for that type.
 */
using System;
using System.ComponentModel;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using garvito.ngp.Common;
using System.Linq;

namespace garvito.ngp.BusinessLayer.Impl
{
	internal class EquipmentHolderCamera : IEquipmentHolder
	{
		public System.ComponentModel.ISite Site { get; set; }
		public event EventHandler Disposed;
		/// <summary>
		/// Dispose only raises Disposed; the providers are not disposed.
		/// </summary>
		public void Dispose() { if (Disposed != null) Disposed(this, EventArgs.Empty); }
		#region Constructor

		public EquipmentHolderCamera()
		{
			VideoChannels = new TypedServiceProvider<IGrabberChannel>();
			Microphones = new TypedServiceProvider<IMicrophone>();
			Speakers = new TypedServiceProvider<ISpeaker>();
			PTZs = new TypedServiceProvider<ITelemetry>();
			IoDeviceChannels = new TypedServiceProvider<IIoDeviceChannel>();
			TextEventSources = new TypedServiceProvider<ITextEventSource>();
			EmbeddedStorages = new TypedServiceProvider<IEmbeddedStorage>();
			Rays = new TypedServiceProvider<IRay>();
			Relays = new TypedServiceProvider<IRelay>();
			DeviceNodes = new TypedServiceProvider<IDeviceNode>();
		}

		#endregion

		#region IEquipmentHolder Members

		public virtual ITypedServiceProvider<IGrabberChannel> VideoChannels { get; private set; }

		public virtual ITypedServiceProvider<IMicrophone> Microphones { get; private set; }

		public virtual ITypedServiceProvider<ISpeaker> Speakers { get; private set; }

		public virtual ITypedServiceProvider<ITelemetry> PTZs { get; private set; }
		public ITypedServiceProvider<IIoDeviceChannel> IoDeviceChannels { get; private set; }

		public virtual ITypedServiceProvider<ITextEventSource> TextEventSources { get; private set; }

		public virtual ITypedServiceProvider<IEmbeddedStorage> EmbeddedStorages { get; private set; }

		public virtual ITypedServiceProvider<IRay> Rays { get; private set; }
		public virtual ITypedServiceProvider<IRelay> Relays { get; private set; }

		public virtual ITypedServiceProvider<IDeviceNode> DeviceNodes { get; private set; }

		#endregion

		#region IServiceProvider Members

		public object GetService(Type serviceType)
		{
			// The type must match exactly; any type not listed here returns null.
			if (serviceType == typeof(ITypedServiceProvider<IGrabberChannel>))
			{
				return VideoChannels;
			}
			else if (serviceType == typeof(ITypedServiceProvider<IMicrophone>))
			{
				return Microphones;
			}
			else if (serviceType == typeof(ITypedServiceProvider<ISpeaker>))
			{
				return Speakers;
			}
			else if (serviceType == typeof(ITypedServiceProvider<ITelemetry>))
			{
				return PTZs;
			}
			else if (serviceType == typeof(ITypedServiceProvider<IIoDeviceChannel>))
			{
				return IoDeviceChannels;
			}
			else if (serviceType == typeof(ITypedServiceProvider<ITextEventSource>))
			{
				return TextEventSources;
			}
			else if (serviceType == typeof(ITypedServiceProvider<IEmbeddedStorage>))
			{
				return EmbeddedStorages;
			}
			else if (serviceType == typeof(ITypedServiceProvider<IRay>))
			{
				return Rays;
			}
			else if (serviceType == typeof(ITypedServiceProvider<IRelay>))
			{
				return Relays;
			}
			else if (serviceType == typeof(ITypedServiceProvider<IDeviceNode>))
			{
				return DeviceNodes;
			}
			return null;
		}

		#endregion

		#region IEquipmentHolder Members

		public ITypedServiceProvider<T> GetProvider<T>() where T : IComponent
		{
			// Returns null when T has no provider in this holder.
			return GetService(typeof(ITypedServiceProvider<T>)) as ITypedServiceProvider<T>;
		}

		#endregion
    
        /// <summary>
        /// Возвращает ITypedContainer<T> для заданного компонента
        /// Для случаев, когда провайдер, в котором должен храниться компонент, должен быть вычислен
        /// по компоненту.
        /// </summary>       
        public static ITypedContainer<T> GetContainer<T>(T component, IEquipmentHolder equipment) where T : class, INamedComponent
        {
            // For a ray or relay, the name of its IO channel is built from the component name,
            // with the access point replaced by an empty string, plus "/EventSupplier.ioDevice:"
            // and the IO device id.
            if (component is IRay || component is IRelay)
            {
                // проверка на Ray/Relay выполняется только по совпадению Epoint
                var ap = ObjectName.Parse(component.Name).ReplaceAccessPoint(String.Empty).ToString();

                // Название экземпляра IO-канала из которого удален ep_Id
                String ioChannelName = component is IRay ? ((IRay)component).Name.RayAccessPoint2IODeviceId() : ((IRelay)component).Name.RelayAccessPoint2IODeviceId();
                // Строка, соответствующая экземпляру IO-канала, на котором определятеся камера
                String nativeIoChannelName = ap + "/EventSupplier.ioDevice:" + ioChannelName;

                // Takes the first IO device channel whose Name equals the built name exactly.
                var ioCh = equipment.GetProvider<IIoDeviceChannel>().FirstOrDefault(io => io.Name == nativeIoChannelName);
                if (ioCh != null)
                {
                    if (component is IRay)
                    {
                        return (ITypedContainer<T>)ioCh.Rays;
                    }
                    else
                    {
                        // A relay is added to the matched channel's Relays collection instead of
                        // the holder's own relay provider.
                        return (ITypedContainer<T>)ioCh.Relays;
                    }
                }
            }

            // Components that are neither rays nor relays, and rays or relays with no matching IO
            // channel, fall back to the holder's provider for T.
            return equipment.GetProvider<T>();
        }
	}
}
