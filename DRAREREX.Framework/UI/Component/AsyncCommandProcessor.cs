namespace DRAREREX.Framework.UI.Component
{
    /// <summary>
    /// The program's processor of asynchronous commands, registered by the programs at their start under their
    /// name. The licence tool sends it none.
    /// </summary>
    public class AsyncCommandProcessor
    {
        public string Name { get; }

        public AsyncCommandProcessor(string name)
        {
            Name = name;
        }
    }
}
