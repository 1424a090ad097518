using System.Xml.Serialization;

namespace garvito.ngp.Component.Boost {

	/// <summary>Base of the components whose configuration is a Boost XML archive; the factory
	/// (ComponentFactory.CreateFactory) serializes them with BoostComponentFactory.</summary>
	[XmlType("garvito.ngp.Component.Boost.ComponentBase")]
	public abstract class ComponentBase : garvito.ngp.Component.ComponentBase {
	}
}
