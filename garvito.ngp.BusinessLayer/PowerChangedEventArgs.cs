/*
 * Sealed event arguments carrying one power-change value fixed at construction.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
	public sealed class PowerChangedEventArgs : EventArgs
	{
		public readonly EPowerChanged Value;
		public PowerChangedEventArgs(EPowerChanged value)
		{
			Value = value;
		}
	}
}
