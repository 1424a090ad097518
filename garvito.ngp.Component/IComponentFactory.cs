/*
 * Contract for creating, serializing, deserializing and cloning components of a given type, and
 * for listing the service types a component type offers.
 */
using System;
using System.Collections.Generic;
using garvito.ngp.Application;

namespace garvito.ngp.Component {
	public interface IComponentFactory {
		ComponentBase CreateDefault(Type componentType);
		ComponentBase Deserialize(Type componentType, System.IO.Stream stream);
		void Serialize(ComponentBase component, System.IO.Stream stream);
		ComponentBase Clone(ComponentBase component);
		IEnumerable<Type> GetSupportedServices(Type componentType);
	}
}
