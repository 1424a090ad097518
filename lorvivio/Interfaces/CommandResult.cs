namespace lorvivio.Interfaces
{
    /// <summary>
    /// What a command answers: its result code, a message for the user and the data a query returns
    /// (a list of objects, a replication token...). A result made without arguments is a success.
    /// </summary>
    public class CommandResult
    {
        public CommandResult()
            : this(ECommandResult.Success)
        {
        }

        public CommandResult(ECommandResult result)
            : this(result, string.Empty)
        {
        }

        public CommandResult(ECommandResult result, string message)
        {
            Result = result;
            Message = message ?? string.Empty;
        }

        public CommandResult(ECommandResult result, object data)
            : this(result, string.Empty)
        {
            Data = data;
        }

        public ECommandResult Result { get; private set; }

        public string Message { get; private set; }

        public object Data { get; private set; }
    }
}
