namespace garvito.ngp.BusinessLayer
{
	public delegate void LogicConfigChangedDelegate( ILogicServiceConfig newConfig );
	
#if false // a repeat of ILogicServiceConfig; the build uses the one in BusinessLayer.cs
	/// <summary>
	/// Represents an access interface to common NGP parameters.
	/// </summary>
	public interface ILogicServiceConfig
	{
		int ActiveChecks { get; set; }
	}
#endif
}
