/*
 * Holds a byte vector with its type, subtype and version; the one-argument constructor fills in
 * type -1, an empty subtype and version 0.
 */
namespace garvito.ngp.BusinessLayer
{
	public class ObjectVector
	{
		public byte[] vector;
		public int type;
		public string subtype;
		public int version;

		public ObjectVector(byte[] vector, int type, string subtype, int version)
		{
			this.vector = vector;
			this.type = type;
			this.subtype = subtype;
			this.version = version;
		}

		public ObjectVector(byte[] vector)
		{
			this.vector = vector;
			type = -1;
			subtype = "";
			version = 0;
		}
	}
}
