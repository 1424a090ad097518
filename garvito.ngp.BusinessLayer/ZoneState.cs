/*
 * Immutable zone state with a user name; the one-argument constructor sets User to an empty string
 * rather than null.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
	public class ZoneState
	{
		public EZoneState State { get; private set; }

		public String User { get; private set; }

		public ZoneState(EZoneState state)
		{
			State = state;
			User = String.Empty;
		}

		public ZoneState(EZoneState state, String userName)
			: this(state)
		{
			User = userName;
		}
	}
}
