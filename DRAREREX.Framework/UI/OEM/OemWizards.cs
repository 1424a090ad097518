namespace DRAREREX.Framework.UI.OEM
{
    /// <summary>The licence wizard's layout as this build (OEM) sets it; null keeps the default.</summary>
    public static class OemLicenseWizard
    {
        /// <summary>How far the login page's controls move up (negative) or down; none in this build.</summary>
        public static int? LoginPageNegativeOffsent => null;
    }

    /// <summary>The backup wizard's layout as this build (OEM) sets it; null keeps the default.</summary>
    public static class OemBackupWizard
    {
        /// <summary>How far the login page's controls move up (negative) or down; none in this build.</summary>
        public static int? LoginPageNegativeOffsent => null;
    }

    public static class OemValueExtensions
    {
        /// <summary>The OEM's value where it sets one, else the default.</summary>
        public static int WhereDefaultValue(this int? value, int defaultValue = 0)
        {
            return value ?? defaultValue;
        }
    }
}
