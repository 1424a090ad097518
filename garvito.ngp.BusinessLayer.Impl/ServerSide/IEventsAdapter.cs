/*
 * Gives one view of an event: its identity, origin, time, type and begin/end status, plus a way to
 * build a RuleCondition from it.
 */
namespace garvito.ngp.BusinessLayer.Impl.ServerSide
{
    #region

    using global::garvito.ru.Notification;

    #endregion

    internal interface IEventsAdapter
    {
        Guid Id { get; }
        string Source{ get; }
        short ObjectId { get; }
        DateTime When { get; }
        int Type { get; }
        bool HasHappened { get; }
        bool HasBegun { get; }
        bool HasEnded { get; }
        RuleCondition MakeCondition();
    }
}
