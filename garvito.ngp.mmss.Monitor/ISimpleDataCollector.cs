/*
 * A collector that exposes one latest value of a value type.
 */
using System;


namespace garvito.ngp.mmss.Monitor
{
    public interface ISimpleDataCollector<T>: IDataCollector
        where T : struct
    {
        T Object { get; }
    }
}
