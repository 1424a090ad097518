/*
 * Exposes Run and a CommandReceived event carrying command event arguments.
 */
using System;

namespace lorvivio.Interfaces
{
    public interface IController
    {
        void Run();
        event EventHandler<CommandReceivedEventArgs> CommandReceived;
    }
}
