using System;

namespace garvito.ngp.BusinessLayer
{
	[Flags]
	public enum AbsolutePositionMask
	{
		/// <summary>
		/// PTZ has no absolute position support
		/// </summary>
		NotValid = 0,
		/// <summary>
		/// PTZ has absolute support for certain zoom level
		/// </summary>
		Zoom = 1,
		/// <summary>
		/// PTZ has absolute support for certain tilt angle
		/// </summary>
		Tilt = 2,
		/// <summary>
		/// PTZ has absolute support for certain pan angle
		/// </summary>
		Pan = 4,
		/// <summary>
		/// PTZ has full absolute support
		/// </summary>
		All = 7
	};
}
