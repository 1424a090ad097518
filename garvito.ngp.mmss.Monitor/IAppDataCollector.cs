/*
 * A collector that exposes a sequence of value-type objects after each update.
 */
using System.Collections.Generic;


namespace garvito.ngp.mmss.Monitor
{
    public interface IAppDataCollector<T> : IDataCollector
        where T : struct
    {
        IEnumerable<T> Objects { get; }
    }
}
