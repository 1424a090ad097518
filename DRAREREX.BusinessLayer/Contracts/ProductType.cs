namespace DRAREREX.BusinessLayer.Contracts
{
    /// <summary>
    /// The product a node's licence key is for; NoProduct where the node has no key. The editions ArchivX are the
    /// system types a key is made for (its "goodsSystemType" attribute, SystemType), so they have their numbers.
    /// </summary>
    public enum ProductType
    {
        Unknown,
        NoProduct,
        EndUser,
        OpenServer32,
        OpenServer64,
        ObvetixIntellect4x32,
        ObvetixIntellect4x64,
        Q3_Server,
        MediaSprite,
        Behave,
        ArchivRestricted = 12,
        ArchivPro = SystemType.MVM,
        ArchivEnterprise = SystemType.PSimVideoAnalytics,
    }

    /// <summary>The system types (editions) a licence key is made for, as the activation request names them.</summary>
    public static class SystemType
    {
        public const int MVM = 10;
        public const int PSimVideoAnalytics = 13;
    }

    public static class NGPSystemType
    {
        /// <summary>No system type is chosen.</summary>
        public const int Undefined = 0;
    }
}
