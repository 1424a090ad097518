/*
 * The attribute registers this factory for objects of type RelayControl so the framework can find
 * it. Each CreateConfigurator call builds a new RelayConfigurator, which at once asks mgr for the
 * relay state controls and fills its grid with them.
 */
using ConfiguratorInterface;


namespace RELAY_CONFIGURATOR
{
  /// <summary>
  /// Configurator factory.
  /// </summary>
  //! [registration]
  [ConfiguratorFactory(ObjectTypeName = "RelayControl")]
	public class RelayControlConfiguratorFactory : IConfiguratorFactory
  //! [registration]
  {
    /// <summary>
    /// This function is used by the framework to get a configurator window. 
    /// </summary> 
    /// <param name="mgr">Interface provider for the service and object data, required to create the configurator</param> 
    /// <param name="uid">UID of the object which is being configured</param> 
    /// <returns>Appropriate configurator appropriate for this object</returns>" 
    public IConfigurator CreateConfigurator( IManager mgr, string uid )
    {
      return new RelayConfigurator(mgr, uid) ;
    }
  }
}
