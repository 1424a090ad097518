/*
 * Lists the outcomes of autodetection, the axis kinds, and the states a discovery run reports.
 */
namespace garvito.ngp.BusinessLayer
{
	public enum AutodetectState
	{
		Success,
		Interrupted,
		Failed
	}

	public enum EAxisTypes
	{
		Analog,
		Discrete
	}

	public enum DiscoveryState
	{
		Running,
		Completed,
		Interrupted,
		Failed,
		NotStarted
	}
}
