/*
 * Creates a RelayUI window, passing on the manager, configuration stream and object id unchanged.
 */
using ConfiguratorInterface;
using System.IO;

namespace RELAY_UI
{
	[UiObjectFactory(ObjectTypeName = "RelayControl")]
	public class RelayUIFactory : IUserObjectFactory
	{
		public IUserObject CreateUserObject(IManager mgr, Stream stream, string uid)
		{
			return new RelayUI(mgr, stream, uid);
		}
	}
}
