/*
 * Models a macro condition on a camera, a list GUID, a set of object GUIDs and a presence flag,
 * with copying, XML round-tripping and value comparison. DumpDataToXml writes Path, Camera, List,
 * Objects and Presence in that order. TakeDataFromXml consumes them in the same order, one
 * ReadElementString per element. Because an empty Objects array is not written, the reader accepts
 * Objects and Presence as optional and keeps the current values when either is absent.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using garvito.ngp.Common.Config;

namespace garvito.ngp.BusinessLayer.Impl {
	public class PlateMacroCondition : MacroCondition, IPlateMacroCondition {
        public String Camera { get; set; }
        public Guid List { get; set; }
        public Guid[] Objects { get; set; }
        public bool Presence { get; set; }

		public PlateMacroCondition() {
            Camera  = "";
			List    = Guid.Empty;
			// An empty array rather than null keeps the Objects.Length check in DumpDataToXml
			// valid, and it stays in place when the XML has no Objects element.
			Objects = new Guid[ 0 ];
			Presence = true;
		}

		/// <summary>
		/// Calls Clone directly on cond.Camera and cond.Objects, so both must be non-null. Copying
		/// the array keeps later edits to either condition's Objects from affecting the other.
		/// </summary>
		public PlateMacroCondition( IPlateMacroCondition cond ) : base(cond) {
            Camera = (String)cond.Camera.Clone();
			List = new Guid( cond.List.ToByteArray() );
			Objects = (Guid[])cond.Objects.Clone();
			Presence = cond.Presence;
		}

		public override Object Clone() {
			return new PlateMacroCondition( this );
		}

		public override void TakeDataFromXml( XmlReader reader ) {
			Path = reader.ReadElementString( "Path" );
            Camera = reader.ReadElementString("Camera");
			List = new Guid( reader.ReadElementString( "List" ) );
			if ( reader.Name == "Objects" )
			{
				var serializer = XmlSerializersStorage.Get( typeof( BoostVector<Guid> ), "Objects" );
				var valuesAsVector = (BoostVector<Guid>)serializer.Deserialize( reader );
				Objects = valuesAsVector.Data;
			}
			// If Presence is missing, the value already set is kept, which is true for a newly
			// constructed condition.
			if ( reader.Name == "Presence" )
			{
				Presence = Boolean.Parse( reader.ReadElementString( "Presence" ) );
			}
		}

		public override void DumpDataToXml( XmlWriter writer )
		{
			writer.WriteElementString("Path", Path);
            writer.WriteElementString("Camera", Camera);
			writer.WriteElementString("List", List.ToString());

			// Leaving out empty arrays keeps the output short. On read, the absent element leaves
			// Objects as it was.
			if ( Objects.Length > 0 )
			{
				var objectsVector = new BoostVector<Guid>( Objects );

				XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
				ns.Add( "", "" );
				var serializer = XmlSerializersStorage.Get( typeof( BoostVector<Guid> ), "Objects" );
				serializer.Serialize( writer, objectsVector, ns );
			}
			writer.WriteElementString( "Presence", Presence ? "true" : "false" );
		}

		public override bool Equals( MacroCondition other ) {
			var plateCond = other as PlateMacroCondition;
			if ( plateCond == null )
				return false;

			// Objects counts as equal for the same array reference or for element-by-element GUID
			// equality in order, so reordered lists compare as different.
			return Path == plateCond.Path && 
                        Camera == plateCond.Camera &&
                        List.Equals(plateCond.List) && 
                        ( Objects == plateCond.Objects || ( Objects != null && plateCond.Objects != null && Objects.SequenceEqual( plateCond.Objects ) ) ) && 
                        Presence == plateCond.Presence;
		}
	}
}
