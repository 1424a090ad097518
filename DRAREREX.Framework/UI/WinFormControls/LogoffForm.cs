using System.Drawing;
using System.Windows.Forms;
using DRAREREX.Framework.UI.LocalizableResources;

namespace DRAREREX.Framework.UI.WinFormControls
{
    /// <summary>Says that the user is logged off: the user's role may not work at this time (its timezone has ended).</summary>
    public class LogoffForm : Form
    {
        public LogoffForm()
        {
            var okButton = new Button
            {
                DialogResult = DialogResult.OK,
                Dock = DockStyle.Bottom,
                Text = StringResources.Global_OkButton
            };
            Controls.Add(new Label
            {
                Dock = DockStyle.Fill,
                Text = StringResources.LogoffForm_Message,
                TextAlign = ContentAlignment.MiddleCenter
            });
            Controls.Add(okButton);
            AcceptButton = okButton;
            Text = StringResources.ConnectionForm_FormCaptionText;
            ClientSize = new Size(360, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
