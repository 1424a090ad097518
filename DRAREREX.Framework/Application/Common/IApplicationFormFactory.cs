using System.Drawing;
using System.Windows.Forms;
using DRAREREX.Framework.UI.Contracts.WinFormsControls;
using DRAREREX.Framework.UI.WinFormControls;

namespace DRAREREX.Application.Common
{
    /// <summary>The windows a program's AppContext opens, made the program's way (caption, icon, skins).</summary>
    public interface IApplicationFormFactory
    {
        TemplateForm CreateTemplateForm(string formCaptionPostfix, bool mainForm);
        IConnectionForm CreateConnectionForm(Bitmap overridedBackground);
        Form CreateReconnectionForm(Bitmap overridedBackground);
        Form CreateLogoffForm();
    }
}
