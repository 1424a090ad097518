/*
 * Lists power supply states and restart or shutdown actions, numbered zero through five.
 */
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer
{
	public enum EPowerChanged
	{
		POEWR_ON,
		POWER_BATTERY,
		POWER_UPS,
		PowerChangedRestart,
		PowerChangedShutdown,
		PowerChangedWaitShutDown
	}
}
