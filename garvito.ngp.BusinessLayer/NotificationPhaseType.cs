namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Represents a enumeration of supported notification phases.
	/// </summary>
	public enum NotificationPhaseType	
	{
		OnePhase,
		TwoPhases,
		Event,
		PhaseType_Undefined,
		Plain,
		Start,
		StartFinish
	}
}
