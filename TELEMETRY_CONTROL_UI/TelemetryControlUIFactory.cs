using System.IO;
using ConfiguratorInterface;
using System.Windows.Forms;

namespace TELEMETRY_CONTROL_UI
{
    [UiObjectFactory(ObjectTypeName = "TelemetryControl")]
    public class TelemetryControlUIFactory : IUserObjectFactory
    {
        /// <summary>
        /// Creates instance of TelemetryControlUI - implementation of user interface object 
        /// represents IUserObject
        /// </summary>
        /// <param name="mgr">ConfiguratorInterface.IManager instance</param>
        public IUserObject CreateUserObject(IManager mgr, Stream stream, string uid)
        {
            return new TelemetryControlUI(mgr, stream, uid);
        }
    }
}
