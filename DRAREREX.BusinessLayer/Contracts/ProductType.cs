namespace DRAREREX.BusinessLayer.Contracts
{
    /// <summary>The product a node's licence key is for (its "ProductType" attribute); NoProduct where the node has no key.</summary>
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
        ArchivRestricted,
        ArchivPro,
        ArchivEnterprise,
    }
}
