namespace garvito.ngp.BusinessLayer
{
	////////////////////////////////////////////////////////////////////////////////

    /// <summary>
	/// Represents a component restriction information.
	/// </summary>
    public interface IRestriction
    {
		/// <summary>
		/// Refer to LicensedFeatureType
		/// </summary>
		LicensedFeatureType Feature { get; }

		/// <summary>
		/// Get number of services of specified vendor.
		/// </summary>
		int Count { get; }
		
		/// <summary>
		/// Get vendor name.
		/// </summary>
		string Vendor { get; }

		/// <summary>
		/// Check is maximum reached for associated feature.
		/// </summary>
		bool IsMaxReached { get; }
    }
	////////////////////////////////////////////////////////////////////////////////
}
