using System;

namespace garvito.ngp.Component {

	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
	public sealed class NgpComponentAttribute : Attribute {
		private string objectTypeName;
		private Type factoryType;

		//  Nombre del tipo que implementa esta clase. Esto se utiliza durante
		// el proceso de provisionamiento de contenido desde la BD en el que
		// se deben crear los componentes indicados en esta tabla aunque
		// no esten cargados en memoria en este momento.
		public string ObjectTypeName {
			get { return objectTypeName; }
			set { objectTypeName = value; }
		}

		// Factory que maneja este componente de servicio
		public Type FactoryType {
			get { return factoryType; }
			set { factoryType = value; }
		}

		public NgpComponentAttribute(string objectTypeName, Type factoryType) {
			this.objectTypeName = objectTypeName;
			this.factoryType = factoryType;
		}
		public NgpComponentAttribute(string objectTypeName) : this(objectTypeName, typeof(ComponentFactory)) {
		}
		public NgpComponentAttribute() : this(null) {
		}
	}
}
