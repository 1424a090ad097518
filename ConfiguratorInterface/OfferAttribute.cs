/*
 * Describes an offer class for conversion, and OfferBase.GetOfferAttribute reads it. Name becomes
 * the SOffer name (the class name when empty), InterfaceRepositoryId becomes the SOffer interface
 * name, and InterfaceName becomes the middle segment of the access point built by
 * ServiceOffer.ConstructAccessPoint. All three default to an empty string rather than null, since
 * the code that reads them compares them with the empty string.
 */
using System;

namespace ConfiguratorInterface
{
	/// <summary>
	/// When applied to an offer class describes the service interface and its implementations.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class OfferAttribute : Attribute
	{
		string name = "";
		/// <summary>
		/// Type name for the offer object. 
		/// <para> It is the class name by the default</para>
		/// </summary>
		public string Name { 
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// When empty, the access point is the object name followed by the offer id alone.
		/// </summary>
		string intfName = "";
		/// <summary>
		/// Type name for the service interface (e.g. <code>ultraDirectory::File</code>)
		/// </summary>
		public string InterfaceName	{
			get { return intfName; }
			set { intfName = value; }
		}

		string intfRepo = "";
		/// <summary>
		/// Interface Repository ID for the service interface (e.g. <code>IDL:garvito.ru/ultraDirectory/File:1.0</code>)
		/// </summary>
		public string InterfaceRepositoryId
		{
			get { return intfRepo; }
			set { intfRepo = value; }
		}

		/// <summary>
		/// Constructs an offer attribute object.
		/// </summary>
		public OfferAttribute() {}

		/// <summary>
		/// Constructs an offer attribute object with a specified Interface Repository ID.
		/// </summary>
		/// <param name="intfRepo">Interface Repository ID, e.g. <code>IDL:garvito.ru/ultraDirectory/File:1.0</code></param>
		public OfferAttribute(string intfRepo) { this.intfRepo = intfRepo; }
	}
}
