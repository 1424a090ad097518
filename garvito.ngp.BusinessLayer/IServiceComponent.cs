using System;
using System.Collections.Generic;
using Drarerex.Ngp.BusinessLayer.Configuration;


namespace garvito.ngp.BusinessLayer
{
	////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Represents a service.
	/// </summary>
	public interface IServiceComponent : IDeviceComponent, IConfigurable
	{
		/// <summary>
		/// Occurs when configuration changed.
		/// </summary>
		event EventHandler ConfigurationChanged;

		/// <summary>
		/// Get collection of licensed features.
		/// </summary>
		IEnumerable<IRestriction> LicensedFeatures
		{
			get;
		}
	}
	////////////////////////////////////////////////////////////////////////////////
}
