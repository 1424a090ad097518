/*
 * Contract for containers that create further containers and look up named MarshalByRefObject
 * instances.
 */
using System;

namespace garvito.ngp.Common
{
    public interface IContainer : garvito.ngp.Application.IContainerTrans
    {
        IContainer CreateContainer();
        MarshalByRefObject FindExternalObject(string name);
    }

}
