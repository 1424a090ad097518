/*
 * Creates, serializes, deserializes and clones components through XmlSerializer, holding one
 * serializer per component type in a static cache shared by every factory instance and subclass.
 * GetSerializer calls the overridable CreateSerializer only on a cache miss, so the first factory
 * to request a type fixes that serializer's root element for all factories. CreateFactory picks a
 * factory in three steps: the one named by NgpComponentAttribute, then the shared Boost factory
 * for Boost ComponentBase subclasses, then the shared default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace garvito.ngp.Component {
	public class ComponentFactory : IComponentFactory {
		
		private static object syncObj = new object();
		private static Dictionary<Type, XmlSerializer> serializers = new Dictionary<Type, XmlSerializer>();
		private static IComponentFactory defaultFactory = new ComponentFactory();
		private static IComponentFactory boostFactory = new BoostComponentFactory();

		protected virtual XmlSerializer CreateSerializer(Type type) {
			return new XmlSerializer(type, new XmlRootAttribute("configuration"));
		}

		public virtual ComponentBase CreateDefault(Type componentType) {
			// Requires a public parameterless constructor; without one GetConstructor returns null
			// and the Invoke call throws.
			return (ComponentBase)componentType.GetConstructor(new Type[]{}).Invoke(new object[]{});
		}

		protected XmlSerializer GetSerializer(Type componentType) {
			XmlSerializer serial;
			// The lock also covers creation, so concurrent first requests for a type build and add
			// only one serializer.
			lock (syncObj) {
				if (serializers.TryGetValue(componentType, out serial)) {
					return serial;
				}
				serial = CreateSerializer(componentType);
				serializers.Add(componentType, serial);
				return serial;
			}
		}

		public virtual ComponentBase Deserialize(Type componentType, Stream stream) {
			return (ComponentBase)GetSerializer(componentType).Deserialize(stream);
		}

		public virtual void Serialize(ComponentBase component, Stream stream) {
			GetSerializer(component.GetType()).Serialize(stream, component);
		}

		public virtual ComponentBase Clone(ComponentBase component) {
			//  Si el component implementa ICloneable, usamos directamente su necesaria implementacion
			//  de Clone.
			ICloneable cloneable = component as ICloneable;
			if (cloneable != null)
				return (ComponentBase)cloneable.Clone();

			//  Si hay un constructor de copia usamos ese
			ConstructorInfo constructor = component.GetType().GetConstructor(new Type[]{ component.GetType() });
			if (constructor != null)
				return (ComponentBase)constructor.Invoke(new object[]{component});

			//  Como último recurso clonamos mediante serialización
			using (MemoryStream memory = new MemoryStream()) {
				Serialize(component, memory);
				// Rewinding lets Deserialize read what Serialize just wrote; the virtual pair
				// keeps a subclass's format consistent.
				memory.Position = 0;
				return Deserialize(component.GetType(), memory);
			}
		}

		public static IComponentFactory CreateFactory(Type serviceType) {
			// Inherited attributes count, and only one is allowed, so atts[0] is the whole answer.
			object[] atts = serviceType.GetCustomAttributes(typeof(NgpComponentAttribute), true);
			if (atts.Length > 0) {
				NgpComponentAttribute comp = (NgpComponentAttribute)atts[0];
				// Builds a new factory instance on each call, unlike the shared fallbacks.
				return (IComponentFactory)comp.FactoryType.GetConstructor(new Type[]{}).Invoke(new object[]{});
			}
			// IsSubclassOf excludes the Boost ComponentBase type itself, which falls through to
			// the default factory.
			if (serviceType.IsSubclassOf(typeof(global::garvito.ngp.Component.Boost.ComponentBase))) {
				return boostFactory;
			}
			return defaultFactory;
		}

		public IEnumerable<Type> GetSupportedServices(Type componentType) {
			// IComponent always comes first, followed by each declared or inherited service type.
			yield return typeof(IComponent);
			foreach (NgpServiceAttribute svc in componentType.GetCustomAttributes(typeof(NgpServiceAttribute), true)) {
				yield return svc.ServiceType;	// En lugar del tipo implementado hace el return del tipo externo solicitado
			}
		}
	}
}
