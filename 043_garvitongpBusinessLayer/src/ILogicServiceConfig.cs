namespace garvito.ngp.BusinessLayer
{
	public delegate void LogicConfigChangedDelegate( ILogicServiceConfig newConfig );
	
	/// <summary>
	/// Represents an access interface to common NGP parameters.
	/// </summary>
	public interface ILogicServiceConfig
	{
		int ActiveChecks { get; set; }
	}
}
