using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections.Generic;
using garvito.ngp.Application;

namespace garvito.ngp.Component {

	/// <summary>Base de los componentes NGP.</summary>
	/// <remarks>
	/// <para>Un componente NGP cumple estas caracteristicas:</para>
	/// <ul>
	/// <li>Posee un nombre que lo identifica, localizado en la propiedad Site.Name</li>
	/// <li>Es cancelable mediante Dispose</li>
	/// <li>Referencia otros componentes heredados de IServiceProvider mediante GetService</li>
	/// <li>Implementa tipos de eventos</li>
	/// </ul>
	/// </remarks>
	/// 
	[XmlType("garvito.ngp.Component.ComponentBase")]
	public abstract class ComponentBase : MarshalByRefObject, IComponent {
		protected ComponentBase() : this(false) {
		}

		private CommonNotification.ActiveConsumer consumer;
		private static readonly Dictionary<Type, object> eventKeys;
		private static readonly object untypedEventKey;

		//declaracion de los miembros de esta clase
		System.ComponentModel.Component internalComponent = new System.ComponentModel.Component();
		System.ComponentModel.Design.ServiceContainer container = new System.ComponentModel.Design.ServiceContainer();
		Dictionary<Type, string> remoteServices = new Dictionary<Type, string>();
		Dictionary<Type, object> remoteServicesCache = new Dictionary<Type, object>();
		EventHandlerList events = new EventHandlerList();

		//Contructor protegido, noo creamos instancias de esta clase
		protected ComponentBase(bool initDefaultServices) {
			if (!initDefaultServices)
				return;

			//Carga todas las definiciones de servicios remotos enlazados por metadatos
			foreach (NgpServiceAttribute attServ in GetType().GetCustomAttributes(typeof(NgpServiceAttribute), true)) {
				if (attServ.ServiceName != "") {
					remoteServices.Add(attServ.ServiceType, attServ.ServiceName);
				}
			}
		}

		protected void AddService<T>(T serviceInstance) {
			lock (container) {
				container.AddService(typeof(T), serviceInstance);
			}
		}

		protected void AddRemoteService<T>(string serviceName) {
			lock (remoteServices) {
				remoteServices.Add(typeof(T), serviceName);
			}
		}

		protected virtual object GetService(Type service) {
			//  Primero lo obtenemos de los servicios remotos
			lock (remoteServices) {
				if (remoteServices.ContainsKey(service)) {	// Este servicio es remoto?
					object retval;
					if (remoteServicesCache.TryGetValue(service, out retval))
						return retval;
					
					//  No está en la cache, lo localizamos
					IServiceLocator locator = GetManagerService<IServiceLocator>();
					if (locator != null) {
						retval = locator.LocateService(Site.Name, remoteServices[service], service);
						if (retval != null)
							remoteServicesCache.Add(service, retval);
						return retval;
					}
					return null;
				}
			}
			
			// Solamente buscamos en los servicios locales si el componente esta en un site
			if (Site == null)
				return null;

			//  Segundo lo buscamos primero en el Site (ComponentBase_Site)
			// esto es especialmente util si el componente esta en un container como NGPContainer
			object retval1 = Site.GetService (service);
			if (retval1 != null)
				return retval1;

			//  Finalmente en nuestro container local
			lock (container) {
				return container.GetService(service);
			}
		}
		public T GetService<T>() where T : class {
			return (T)GetService(typeof(T));
		}

		public void InvalidateService<T>() {
			lock (remoteServices) {
				remoteServicesCache.Remove(typeof(T));
			}
		}

		protected T GetManagerService<T>() where T : class {
			if (Site == null)
				return null;
			return (T)Site.GetService(typeof(T));
		}

		//  Eventos principales definidos en la interfaz IComponent
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
		[System.ComponentModel.Browsable(false)]
		public event EventHandler Disposed {
			add { internalComponent.Disposed += value; }
			remove { internalComponent.Disposed -= value; }
		}

		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		[XmlIgnore]
		public ISite Site {
			get { return internalComponent.Site; }
			set { internalComponent.Site = value; }
		}

		//Llamado para liberar recursos utilizados por este componente
		public virtual void Dispose() {
			//Escondernos de la red
			if (consumer != null)
				consumer.Dispose();
			//Cancelar componente
			internalComponent.Dispose();
		}

		//  Eventos dinamicos: implementación del patron suscriptor que
		// apunta toda copia de estado del componente al siguiente estado
		// que ha recibido por medio de los eventos
		private void InitializeEventConsumer() {
			garvito.ngp.Application.IContainer container = GetManagerService<garvito.ngp.Application.IContainer>();
			if (container != null) {
				consumer = new CommonNotification.ActiveConsumer();
				consumer.Receive += (sender, events) => OnEvent(sender, Array.ConvertAll(events, ev => ev.Body));
				consumer.Run(container, Site.Name + "/EventSupplier");
			}
		}

		static ComponentBase() {
			eventKeys = new Dictionary<Type, object>();
			untypedEventKey = new object();

			eventKeys.Add(typeof(object), untypedEventKey);
		}


		protected void AddEventHandler<T>(Delegate value) {
			if (consumer == null)
				InitializeEventConsumer();

			object key;
			lock (eventKeys) {
				if (!eventKeys.TryGetValue(typeof(T), out key)) {
					key = new object();
					eventKeys.Add(typeof(T), key);
				}
			}
			events.AddHandler(key, value);
		}
		protected void RemoveEventHandler<T>(Delegate value) {
			{
				object key;
				lock (eventKeys) {
					if (!eventKeys.TryGetValue(typeof(T), out key)) {
						return;
					}
				}
				events.RemoveHandler(key, value);
			}
		}

		public event NgpEventHandler NgpEvent {
			add { AddEventHandler<object>(value); }
			remove { RemoveEventHandler<object>(value); }
		}

		private void OnEvent(object sender, object[] e) {
			foreach (object theEvent in e) {
				Delegate untyped = events[untypedEventKey];
				Delegate typed = null;
				lock (eventKeys) {
					object key;
					if (eventKeys.TryGetValue(theEvent.GetType(), out key)) {
						typed = events[key];
					}
				}
				if (untyped != null) {
					((NgpEventHandler)untyped)(this, theEvent);
				}
				if (typed != null) {
					typed.DynamicInvoke(new object[]{this, theEvent});
				}
			}
		}
	}
}
