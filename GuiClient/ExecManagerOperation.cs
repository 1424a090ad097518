namespace GuiClient
{
    /// <summary>
    /// An ExecutionManager command deferred by SingleCommitTransaction (queued in ExecMgrOperationQuene).
    /// </summary>
    internal enum ExecManagerOperation
    {
        Start,
        Stop,
        Restart
    }
}
