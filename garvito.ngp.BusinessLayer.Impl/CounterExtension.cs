/*
 * Base for counter extensions that clone and read and write themselves as XML. Convert wraps a
 * macro or group extension interface, checking the macro one first, so an object implementing both
 * becomes a CounterMacroExtension; anything else throws ArgumentException.
 */
using System;
using System.Xml;

namespace garvito.ngp.BusinessLayer.Impl
{
	public abstract class CounterExtension : ICloneable
	{
		#region ICloneable

		public abstract object Clone();

		#endregion

		public abstract void ReadFromXml(XmlReader reader);

		public abstract void WriteToXml(XmlWriter writer);

		public abstract ECounterExtensionType GetExtensionType();

		public static CounterExtension Convert(object obj)
		{
			if (obj is ICounterMacroExtension)
				return new CounterMacroExtension(obj as ICounterMacroExtension);
			if (obj is ICounterGroupExtension)
				return new CounterGroupExtension(obj as ICounterGroupExtension);
			throw new ArgumentException("unknown counter extansion");
		}
	}
}
