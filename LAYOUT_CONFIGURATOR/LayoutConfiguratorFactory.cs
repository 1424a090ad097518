/*
 * A factory marked with the LAYOUT object type that builds a LayoutConfigurator from the given
 * manager and uid.
 */
using ConfiguratorInterface;


namespace LAYOUT_CONFIGURATOR
{
    [ConfiguratorFactoryAttribute(ObjectTypeName = "LAYOUT")]
    public class LayoutConfiguratorFactory : IConfiguratorFactory
    {
        #region IConfiguratorFactory Members

        public IConfigurator CreateConfigurator(IManager mgr, string uid)
        {
            return new LayoutConfigurator(mgr, uid);
        }

        #endregion
    }
}
