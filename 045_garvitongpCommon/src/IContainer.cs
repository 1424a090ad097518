using System;

namespace garvito.ngp.Common
{
    public interface IContainer : IDisposable
    {
        IContainer CreateContainer();
        MarshalByRefObject FindExternalObject(string name);
    }

}
