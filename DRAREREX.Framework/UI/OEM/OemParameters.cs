namespace DRAREREX.Framework.UI.OEM
{
    /// <summary>The product's names as this build (OEM) brands it.</summary>
    public static class OemParameters
    {
        /// <summary>The product name as it may stand in a file name (log files of the installer's actions).</summary>
        public static string FilepathSafeProductName => "Arkiv";

        /// <summary>The product's short name, as the support tool's texts name it.</summary>
        public static string ProductNameWithoutIPVideoSystem => "Arkiv";
    }
}
