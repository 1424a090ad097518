/*
 * Declares the alert model: who raised an alert and why, its review state and severity, the
 * read-only IAlert record, and the IAlertsManager that lists active alerts, queries them by zone
 * names and raise time range, and raises a state-change event. It also holds the zone-and-case
 * pair that a macro alert condition matches on.
 */
using System;
using System.Collections.Generic;
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer
{
    #region Common

    public enum AlertInitiatorType
    {
        Unknown,
        User,
        Macro,
        AIT_RULE,
        AIT_USER,
        Detector,
        NotSpecified
    }

    /// <summary>
    /// Each reason is its own bit, so an alert raised for several reasons carries their sum, e.g.
    /// UserAlert | MacroAlert = 20; no member stands for zero.
    /// </summary>
    [Flags]
    public enum AlertReasonMask
    {
        UserAlert = 4,
        RuleAlert = 8,
        MacroAlert = 16,
    }

    /// <summary>
    /// Acknowledgement and the LS_ members take the next ordinals after Closed = 2, that is 3 to 6.
    /// </summary>
    public enum AlertState
    {
        Pending = 0,
        OnReview = 1,
        Closed = 2,
        Acknowledgement,
        LS_EMPTY,
        LS_START,
        LS_STOP
    }

    public enum AlertSeverity
	{
		/// <summary>
		/// Алёрт ещё только происходит и степень серьёзности неизвестна.
		/// </summary>
		Undetermined = 1,
		/// <summary>
		/// Это был ложный алёрт.
		/// </summary>
		False = 2,
		/// <summary>
		/// Это было предупреждение.
		/// </summary>
		Warning = 4,
		/// <summary>
		/// Это была тревога.
		/// </summary>
		Alarm = 8,
		/// <summary>
		/// None is declared after Alarm but has value 0; every other severity is a distinct power
		/// of two from 1 to 128.
		/// </summary>
		None = 0,
		Suspicion = 16,
		Confirmed = 32,
		Problem = 64,
		Critical = 128
	}

    public struct AlertsSearchFilter
    {
        public IEnumerable<string> subjects;
        public IEnumerable<string> values;
        public IEnumerable<string> texts;
    }

    #endregion

    public interface IAlert
    {
        System.Guid Id { get; }
        AlertState State { get; }
        string Initiator { get; }
        AlertInitiatorType InitiatorType { get; }
        DateTime RaisedAt { get; }
        DateTime ClassifiedAt { get; }
        string Reviewer { get; }
        AlertSeverity Severity { get; }
        TimeSpan AlertOffset { get; }
        AlertReasonMask ReasonMask { get; }
        string WritingArchiveName { get; }
        string CameraName { get; }
        DetectorEventArgs DetectorEvent { get; }
        UserComment UserComment { get; }
    }

    public interface IAlertsManager
    {
        IEnumerable<IAlert> ActiveAlerts { get; }
        IEnumerable<IAlert> QueryAlerts(IEnumerable<string> zoneNames, TimeRange rangeRaised);
        event EventHandler<AlertEventArgs> AlertStateChanged;
    }

    /// <summary>
    /// Each case is its own bit, while Any is 0, so a condition set to Any carries no case bit.
    /// </summary>
    public enum AlertCase
    {
        ALERT_RAISED	= 0x0001,
        ALERT_TAKED		= 0x0002,
        ALERT_CLOSED	= 0x0004,
        ALERT_MISSED	= 0x0008,
        ALERT_HARMLESS	= 0x0010,
        ALERT_SUSPICIOUS= 0x0020,
        ALERT_DANGEROUS	= 0x0040,
        Any = 0
    }

    public interface IAlertMacroCondition
    {
        string Zone { get; set; }
        AlertCase Case { get; set; }
    }
}
