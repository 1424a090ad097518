using System;

namespace garvito.ngp.Component {

	[AttributeUsage(AttributeTargets.Class, AllowMultiple=true)]
	public sealed class NgpServiceAttribute : Attribute {
		private string serviceName;
		private Type serviceType;

		//  Nombre con el cual se registrará este servicio en el contenedor de estado
		public string ServiceName {
			get { return serviceName; }
			set { serviceName = value; }
		}

		// Interface que realmente implemtana esta clase.
		public Type ServiceType {
			get { return serviceType; }
			set { serviceType = value; }
		}

		public NgpServiceAttribute(string serviceName, Type serviceType) {
			this.serviceName = serviceName;
			this.serviceType = serviceType;
		}
		public NgpServiceAttribute(Type serviceType) : this("", serviceType) {
		}
		public NgpServiceAttribute() : this(null) {
		}
	}
}
