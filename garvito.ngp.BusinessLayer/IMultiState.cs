/*
 * Exposes a set of StateInfo values and raises StatesChanged when they change.
 */
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer
{
    public interface IMultiState
    {
        IEnumerable<StateInfo> States { get; }
        event System.EventHandler StatesChanged;
    }
}
