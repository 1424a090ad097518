/*
 * Declares a delegate that takes a database, time range, portion and offset, and returns an Array.
 */
namespace garvito.ngp.BusinessLayer.Impl
{
    #region

    using global::System;
    using global::garvito.ru.ORM;

    #endregion

    internal delegate Array QueryDataDelegate(AsipDatabase orm, TimeRange range, int portion, int offset);
}
