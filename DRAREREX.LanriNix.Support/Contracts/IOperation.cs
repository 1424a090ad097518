/*
 * Contract for a cancellable operation that has a description and a hidden flag. Execute returns a
 * bool and an int as a pair.
 */
using System.Collections.Generic;

namespace DRAREREX.LanriNix.Support.Contracts
{
    public interface IOperation
    {
        bool IsHidden { get; }
        string Description { get; }
        bool Canceled { get; }
        KeyValuePair<bool, int> Execute();
        void CancelExecution();
    }
}
