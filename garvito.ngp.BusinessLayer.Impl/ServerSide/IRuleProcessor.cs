/*
 * Contract for a disposable processor that takes adapted events and timezone events and can
 * refresh its rules.
 */
namespace garvito.ngp.BusinessLayer.Impl.ServerSide
{
    #region

    using System;
    using global::garvito.ru.NVRBL;

    #endregion

    internal interface IRuleProcessor : IDisposable
    {
        void HandleEvent(IEventsAdapter ev);
        void HandleEvent(TimezonesEvent ev);
        void UpdateRules();
    }
}
