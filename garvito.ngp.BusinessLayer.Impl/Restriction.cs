namespace garvito.ngp.BusinessLayer.Impl
{
	/// <summary>
	/// Describes limitation of some feature
	/// </summary>
	internal class Restriction: IRestriction
	{
		private LicensedFeatureType _feature = LicensedFeatureType.Dummy;
		private int _count = 0;
		private string _vendor = null;
		private int _max = 0;

		/// <summary>
		/// The type of the feature
		/// </summary>
		public LicensedFeatureType Feature
		{
			get { return _feature; }
		}

		/// <summary>
		/// The numeric limiting value count
		/// </summary>
		public int Count
		{
			get { return _count; }
			internal set { _count = value; }
		}

		/// <summary>
		/// The name of the vendor
		/// </summary>
		public string Vendor
		{
			get { return string.Empty == _vendor ? null : _vendor; }
		}

		internal int Max
		{
            get { return _max; }
            set { _max = value; }
		}

		public bool IsMaxReached
		{
			get { return _count >= Max; }
		}
		#region Constructors
		public Restriction(LicensedFeatureType feature, string vendor = null)
		{
			_feature = feature;
			_vendor = vendor;
            _max = 0;
		}

		public Restriction(LicensedFeatureType feature, int count, string vendor = null) : this(feature, vendor)
		{
			_count = count;
		    _max = count;
		}
		#endregion
	}
}
