// The UI object its factory creates (TELEMETRY_CONTROL_UI.TelemetryControlUI), which the first commit lacks:
// a window named after the telemetry control object, shown over the layout's form and hidden with it; it
// keeps no layout or user configuration of its own.
using System.IO;
using System.Windows.Forms;
using ConfiguratorInterface;

namespace TELEMETRY_CONTROL_UI
{
    public class TelemetryControlUI : Form, IUserObject
    {
        public TelemetryControlUI(IManager mgr, Stream stream, string uid)
        {
            Text = mgr.GetFriendlyName(uid, true);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
        }

        public void Init(ILayout layout, Stream layoutConfig, Stream userConfig)
        {
        }

        public void InitAdmin(ILayout layout, Stream layoutConfig)
        {
        }

        public void ShowForm(Form parent)
        {
            Show(parent);
        }

        public void HideForm()
        {
            Hide();
        }

        public void SaveUserConfiguration(Stream userConfig)
        {
        }

        public void SaveLayoutConfiguration(Stream layoutConfig)
        {
        }
    }
}
