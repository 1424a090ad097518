namespace lorvivio.Domain.Replication
{
    /// <summary>
    /// Wraps an integer Token fixed at construction that only this class can change.
    /// </summary>
    class ReplicationStartResult
    {
        public ReplicationStartResult(int token)
        {
            Token = token;
        }

        public int Token { get; private set; }
    }
}
