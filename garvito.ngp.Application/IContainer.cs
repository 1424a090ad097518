using System;

namespace garvito.ngp.Application
{
    /// <summary>
    /// A container of CORBA objects: finds the objects that other processes serve by their names.
    /// </summary>
    public interface IContainer : IDisposable
    {
        MarshalByRefObject FindExternalObject(string name);
    }

    /// <summary>
    /// A container that also serves objects of this process, each for as long as it stays in it.
    /// </summary>
    public interface IContainerTrans : IContainer
    {
        void Add(BaseCorbaService service);
        void Remove(BaseCorbaService service);
    }

    /// <summary>
    /// The container of one application: serves its objects under names of their own.
    /// </summary>
    public interface IContainerNamed : IContainerTrans
    {
        void Add(string name, BaseCorbaService service);
    }
}
