using System.Windows.Forms;

namespace DRAREREX.Framework.UI.Contracts
{
    /// <summary>Gives a window or a page the look of the program's theme.</summary>
    public interface IWinFormControlAppearanceSetter
    {
        void SetAppearance(Control control);
    }
}
