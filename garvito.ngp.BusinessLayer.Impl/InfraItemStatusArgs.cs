/*
 * Carries one SItemStatus as event data, set once by the constructor.
 */
using System;

using garvito.ngp.BusinessLayer.Impl;

using garvito.ru.InfraServer;

namespace garvito.ngp.BusinessLayer.Impl
{
    class InfraItemStatusArgs : EventArgs
    {
        public SItemStatus ItemStatus;

        public InfraItemStatusArgs(SItemStatus status)
        {
            ItemStatus = status;
        }
    }
}
