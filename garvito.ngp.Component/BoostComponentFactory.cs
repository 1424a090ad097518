/*
 * Writes components as XML whose root element is boost_serialization with no namespace. It reuses
 * the base factory's per-type serializer cache, changing only how serializers are built and how
 * output is written.
 */
using System.Xml;
using System.Xml.Serialization;
using System;
using System.Text;

namespace garvito.ngp.Component {

	public class BoostComponentFactory : ComponentFactory {
		
		protected override XmlSerializer CreateSerializer(Type componentType) {
			XmlRootAttribute root = new XmlRootAttribute("boost_serialization");
			root.IsNullable = false;
			root.Namespace = "";
			return new XmlSerializer(componentType, root);
		}

		public override void Serialize(ComponentBase component, System.IO.Stream stream) {
			XmlTextWriter writer = new XmlTextWriter(stream, new UTF8Encoding());
			writer.Formatting = Formatting.Indented;
			writer.WriteStartDocument(true);
			// The standalone declaration and DOCTYPE are written before the serializer output. The
			// empty prefix mapping keeps xsi and xsd namespace declarations off the root.
			writer.WriteDocType("boost_serialization", null, null, null);
			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			ns.Add("","");
			GetSerializer(component.GetType()).Serialize(writer, component, ns);
			// The writer is flushed but not closed, so the caller's stream stays open.
			writer.Flush();
		}
	}
}
