/*
 * Registers the factory under the "V4L2Grabber" object type; it creates a V4L2GUI for the given
 * manager and uid.
 */
using System;
using System.Windows.Forms;
using ConfiguratorInterface;

namespace MMSS_CONF_GUI.V4L2
{
	[ConfiguratorFactory(ObjectTypeName = "V4L2Grabber")]
	public class V4L2GrabberConfFactory : IConfiguratorFactory
	{
		public IConfigurator CreateConfigurator(IManager mgr, String uid)
		{
			return new V4L2GUI(mgr, uid);
		}
	}
}
