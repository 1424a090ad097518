/*
 * Builds an AviPlayer configurator from the manager and uid for objects registered under the
 * AVIFilePlayer type name, which differs from the class name.
 */
using ConfiguratorInterface;
using System.Windows.Forms;
using System.Xml.Serialization;
using CosTrading;
using MMStorage;


namespace MMSS_CONF_GUI
{
	[ConfiguratorFactoryAttribute(ObjectTypeName="AVIFilePlayer")]
	public class AviPlayerConfiguratorFactory : IConfiguratorFactory
	{
		public IConfigurator	CreateConfigurator(IManager mgr,string uid)
		{
			return new AviPlayer(mgr,uid);
		}
	}
}
