using DRAREREX.Framework.UI.Contracts.ThemeManagement;
using DRAREREX.Framework.UI.OEM.Properties;

namespace DRAREREX.Framework.UI.Contracts.ThemeManagement
{
    /// <summary>The look the programs' windows take; the product has one.</summary>
    public interface IThemeManager
    {
    }
}

namespace DRAREREX.Framework.UI.ThemeManagement
{
    public class ThemeManager : IThemeManager
    {
    }

    /// <summary>The images of the current theme: the product's (OEM) ones.</summary>
    public class ResourceManager : System.Resources.ResourceManager
    {
        public IThemeManager ThemeManager { get; }

        public ResourceManager(IThemeManager themeManager)
            : base(typeof(OemResources))
        {
            ThemeManager = themeManager;
        }
    }
}
