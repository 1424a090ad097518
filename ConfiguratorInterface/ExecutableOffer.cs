/*
 * Defines the abstract offers that carry an access_point attribute. The field is marked as a
 * reference, so during conversion OfferBase gives it the ServiceReference alias type and rewrites
 * its value relative to the object name. MetaOffer adds nothing but a constructor that requires
 * the target access point.
 */
using NGP.Components.ExecutionManager;

namespace ConfiguratorInterface
{
	/// <summary>
	/// <code>NamedOffer</code> object class -- a base class for 
	/// all the service offer classes that have access point attribute 
	/// defined in their interface definition (e.g. <code>ultraDirectory::Archive</code>)
	/// </summary>
	public abstract class NamedOffer : OfferBase
	{
		///<summary>
		/// Fully qualified object name. Can reference another service in the Directory.
		/// <para> This attribute is mandatory, therefore it is not marked by <c>Optional</c></para>
		/// </summary>
		[Property(IsReference=true)]
		public string access_point = string.Empty;

		/// <summary>
		/// Constructs a named offer.
		/// </summary>
		public NamedOffer()
		{
		}

		/// <summary>
		/// Constructs a named offer with the given access point.
		/// </summary>
		/// <param name="accessPoint">Value for <c>access_point</c> attribute.</param>
		public NamedOffer(string accessPoint)
		{
			// Stored as given; for ServiceOffer subclasses ConvertToOffer later overwrites this
			// with a constructed access point.
			this.access_point = accessPoint;
		}
	}

	/// <summary>
	/// <code>MetaOffer</code> object class -- a base class for 
	/// all the service offer classes that have access point attribute 
	/// defined in their interface definition (e.g. <code>ultraDirectory::Archive</code>)
	/// </summary>
	public abstract class MetaOffer : NamedOffer
	{
		/// <summary>
		/// Constructs a meta offer with the given target service.
		/// </summary>
		/// <param name="accessPoint">A value for target service to be set as <c>access_point</c> attribute.</param>
		public MetaOffer(string accessPoint) : base(accessPoint)
		{
		}
	}
}
