using System.Drawing;
using System.Windows.Forms;
using DRAREREX.Framework.UI.LocalizableResources;

namespace DRAREREX.Framework.UI.WinFormControls
{
    /// <summary>Says that the connection to the server is lost and being made again; AppContext closes it when it is.</summary>
    public class ReconnectionForm : Form
    {
        /// <param name="skinId">The skin of the window; the product has one look (ThemeManager), so it names no other.</param>
        /// <param name="overridedBackground">A background in place of the skin's, if any.</param>
        public ReconnectionForm(string skinId, Bitmap overridedBackground)
        {
            if (overridedBackground != null)
                BackgroundImage = overridedBackground;
            Text = StringResources.ConnectionForm_FormCaptionText;
            Controls.Add(new Label
            {
                Dock = DockStyle.Fill,
                Text = StringResources.ReconnectionForm_Message,
                TextAlign = ContentAlignment.MiddleCenter
            });
            ClientSize = new Size(360, 100);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
