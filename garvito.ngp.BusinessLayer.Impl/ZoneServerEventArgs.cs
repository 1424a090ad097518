/*
 * Event arguments that carry an array of untyped event objects; the array reference is stored as
 * given.
 */
namespace garvito.ngp.BusinessLayer.Impl
{
    #region

    using global::System;
    using global::garvito.ru.MMSS;

    #endregion

    internal class ZoneServerEventArgs : EventArgs
    {
        public object[] Events;

        public ZoneServerEventArgs(object[] events)
        {
            Events = events;
        }
    }
}
