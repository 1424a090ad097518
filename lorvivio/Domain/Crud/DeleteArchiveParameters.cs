namespace lorvivio.Domain.Crud
{
    /// <summary>
    /// Holds one flag, RemoveFiles, for archive deletion, false by default.
    /// </summary>
    class DeleteArchiveParameters
    {
        public bool RemoveFiles { get; set; }
    }
}
