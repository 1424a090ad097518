/*
 * Marks public fields or properties of an offer as exported offer properties.
 * OfferBase.getProperties takes the one instance on each member and passes its flags to
 * convertToAny: Name replaces the member name, IsReference wraps the TypeCode in the
 * ServiceReference alias so the value is later made relative, IsWideString selects wstring over
 * string, and Mandatory false lets a null value be left out. The constructors all chain to the
 * (name, isReference) form, and the other flags are set through named arguments.
 */
using System;

namespace ConfiguratorInterface 
{
	/// <summary>
	/// When applied to a field or property of an offer object denotes a service offer property, 
	/// i.e. an offer from the Directory will have a property of this name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class PropertyAttribute : Attribute
	{
		/// <summary>
		/// An empty name means the member's own name is used.
		/// </summary>
		string name = "";
		/// <summary>
		/// Service offer property name. If not specified, the field or property name is used.
		/// </summary>
		public string Name { 
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Denotes the Directory entry reference property, 
		/// i.e. the string attribute (or string of array attribute) refers some Directory entry (service offer).
		/// <para> If the field or property type is string then it is a reference to one offer, 
		/// but if the field or property type is an array then it is reference to an arbitrary number of offers.</para>
		/// </summary>
		bool isReference;
		/// <summary>
		/// Denotes the Directory entry reference value.
		/// </summary>
		public bool IsReference
		{
			// On a string member this gives a single ServiceReference; on a string array it gives
			// ServiceReferenceSeq.
			get { return isReference; }
			set { isReference = value; }
		}

		/// <summary>
		/// By default strings are transmitted through the CORBA connection as narrow strings.
		/// If this attribute is set to <c>true</c> then the string is transmitted as a wide (Unicode) string.
		/// </summary>
		bool _isWideString;
		/// <summary>
		/// Is field or property wide string?
		/// </summary>
		public bool IsWideString
		{
			get { return _isWideString; }
			set { _isWideString = value; }
		}

		/// <summary>
		/// Is field or property mandatory?
		/// </summary>
		bool _isMandatory = true;
		/// <summary>
		/// Is field or property mandatory?
		/// </summary>
		public bool Mandatory
		{
			// Defaults to true; a null value is left out only when this is false.
			get { return _isMandatory; }
			set { _isMandatory = value; }
		}

		/// <summary>
		/// Constructs an attribute describing a service offer property.
		/// </summary>
		public PropertyAttribute() {}

		/// <summary>
		/// Constructs an attribute describing a service offer property with the given name.
		/// </summary>
		/// <param name="name">A property name within offer</param>
		public PropertyAttribute (string name) : this (name, false) {}

		/// <summary>
		/// Constructs an attribute describing a service offer reference property with an implicit name.
		/// </summary>
		/// <param name="isReference">Is the property reference</param>
		public PropertyAttribute (bool isReference) : this ("", isReference) {}

		/// <summary>
		/// Constructs an attribute describing a service offer  reference property with the given name.
		/// </summary>
		/// <param name="name">A property name within offer</param>
		/// <param name="isReference">Is the property reference</param>
		public PropertyAttribute (string name, bool isReference)
		{
			// The (bool) form passes "" here, so the member name is used.
			this.name = name;
			this.isReference = isReference;
		}
	}
}
