/*
 * Wraps a RectangleF whose coordinates have public getters and protected setters, so only derived
 * classes can change them. Equality compares all four values with the tolerance in
 * Utils.FloatEquals. The properties are marked XmlIgnore, so XmlSerializer skips them.
 */
using System.Drawing;
using System.Xml.Serialization;

namespace garvito.ngp.Common
{
	public class ReadOnlyRectangleF
	{
		RectangleF	_rectangle;

		public ReadOnlyRectangleF(float x, float y, float width, float height)
		{
			_rectangle = new RectangleF( x, y, width, height );
		}

		[XmlIgnore]public float X
		{
			get{return _rectangle.X;}
			protected set{_rectangle.X=value;}
		}
		[XmlIgnore]public float Y
		{
			get{return _rectangle.Y;}
			protected set{_rectangle.Y=value;}
		}
		[XmlIgnore]public float Height
		{
			get { return _rectangle.Height; }
			protected set { _rectangle.Height = value; }
		}
		[XmlIgnore]public float Width
		{
			get { return _rectangle.Width; }
			protected set { _rectangle.Width = value; }
		}
		public override bool Equals(object obj)
		{
			// Null or any non-ReadOnlyRectangleF compares unequal, while derived instances compare
			// by their coordinates alone.
			var r = obj as ReadOnlyRectangleF;
			if (null==r)
				return false;

			return 
				Utils.FloatEquals(_rectangle.X , r.X) &&
				Utils.FloatEquals(_rectangle.Y , r.Y) &&
				Utils.FloatEquals(_rectangle.Width  ,  r.Width ) &&
				Utils.FloatEquals(_rectangle.Height ,  r.Height );
		}

		public override int GetHashCode()
		{
			// Equals compares with a tolerance, so equal rectangles must share one hash value.
			return 0;
		}
	}
}
