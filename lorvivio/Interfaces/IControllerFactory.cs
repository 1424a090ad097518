/*
 * Creates a controller from a dictionary of string arguments.
 */
using System.Collections.Generic;

namespace lorvivio.Interfaces
{
    public interface IControllerFactory
    {
        IController CreateController( Dictionary<string, string> args );
    }
}
