using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using garvito.ngp.Application;
using omg.org.CosTrading;

namespace garvito.ngp.Component {
	//Clases utilizadas por container
	public struct ObjectInfo {
		public string Name;
		public string FriendlyName;
		public string ObjectType;
		public ObjectInfo(string Name, string FriendlyName, string ObjectType) {
			this.Name = Name;
			this.FriendlyName = FriendlyName;
			this.ObjectType = ObjectType;
		}
	}
	public interface IObjectLocator {
		IEnumerable<ObjectInfo> Find(IEnumerable<Type> supportedServices, IEnumerable<string> sExceptNames);
	}
	public interface IServiceLocator {
		object LocateService(string serviceId, Type serviceType);
		object LocateService(string objectId, string name, Type serviceType);
	}

	public class ContainerBase : Container, IServiceLocator {

		//Un container necesita reservar espacio para sus miembros y crear un sitio por cada miembro
		private ServiceContainer container = new ServiceContainer();

		//Especializacion de CreateSite
		protected override ISite CreateSite(IComponent component, string name) {
			if (component is ComponentBase)
				return new Site(this, (ComponentBase)component, name);
			return base.CreateSite(component, name);
		}

		protected void AddService(Type serviceType, object serviceInstance) {
			lock (container) {
				container.AddService(serviceType, serviceInstance);
			}
		}

		protected void AddService(Type serviceType, ServiceCreatorCallback callback) {
			lock (container) {
				container.AddService(serviceType, callback);
			}
		}

		//Cumplimiento de la interfaz IServiceProvider
		protected override object GetService(Type service) {
			//Si preguntan por IServiceLocator retornamos este container si el GetService( ... IContainer) no retorna un objeto
			//el recien definido
			if (service == typeof(IServiceLocator))
				if (GetService(typeof(garvito.ngp.Application.IContainer)) != null)
					return this;
			//base
			object retval = base.GetService(service);
			if (retval != null)
				return retval;
			//locales
			lock (container) {
				return container.GetService(service);
			}
		}
		object IServiceLocator.LocateService(string serviceId, Type serviceType) {
			//Lo entrega el objeto IContainer contenido
			garvito.ngp.Application.IContainer icontainer = (garvito.ngp.Application.IContainer)GetService(typeof(garvito.ngp.Application.IContainer));
			if (icontainer == null)
				return null;
			return icontainer.FindExternalObject(serviceId);
		}

		// Version sobrecargada para hacernos la vida mas facil cuando realizamos
		// el localiza_servicio de un objeto ya creado
		object IServiceLocator.LocateService(string objectId, string name, Type serviceType) {
			return ((IServiceLocator)this).LocateService(objectId + '/' + name, serviceType);
		}

		//Sitio de cada componente dentro del container
		private class Site : ISite {
			private ContainerBase container;
			private ComponentBase component;
			private string name;
			private IComponentFactory factory;

			public Site(ContainerBase container, ComponentBase component, string name) {
				this.component = component;
				this.container = container;
				this.name = name;
				factory = ComponentFactory.CreateFactory(component.GetType());
			}

			public IComponent Component {
				get { return component; }
			}

			public System.ComponentModel.IContainer Container {
				get { return container; }
			}

			public bool DesignMode {
				get { return false; }
			}

			public string Name {
				get { return name; }
				set {
					if (value == null || name == null || !value.Equals(name)) {
						container.ValidateName(component, value);
						name = value;
					}
				}
			}

			public object GetService(Type serviceType) {
				if (serviceType == typeof(IComponentFactory))
					return factory;
				if (serviceType != typeof(ISite))
					return container.GetService(serviceType);
				return this;
			}
		}
	}
}
