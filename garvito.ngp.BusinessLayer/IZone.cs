using System;
using System.Collections.Generic;
using garvito.ru.Equipment;

namespace garvito.ngp.BusinessLayer
{
	////////////////////////////////////////////////////////////////////////////////

#if false // a repeat of ZoneState; the build uses the one in ZoneState.cs
	public enum ZoneState
	{
		Disarmed,
		Armed,
	}
#endif

	////////////////////////////////////////////////////////////////////////////////

#if false // a repeat of AlertEventArgs; the build uses the one in AlertEventArgs.cs
	public class AlertEventArgs :
		System.EventArgs
	{
		public AlertEventArgs(IAlert alert, AlertChangeReason reason)
		{
			Alert = alert;
			Reason = reason;
		}

		public readonly IAlert Alert;
		public readonly AlertChangeReason Reason;
	}
#endif

    ////////////////////////////////////////////////////////////////////////////////

    public interface IZone
	{
		IVideoComponent Camera
		{
			get;
		}

		ZoneState ZoneState
		{
			get;
			set;
		}

        [Obsolete("Should use IHost.AlertsManager")]
		IEnumerable<IAlert> ActiveAlerts
		{
			get;
		}

		event EventHandler ArmedStateChanged;

        [Obsolete("Should use IHost.AlertsManager")]
        event EventHandler<AlertEventArgs> AlertStateChanged;

		bool RaiseAlert();

		bool BeginAlertReview(Guid alertId);
		bool CompleteAlertReview(Guid alertId, AlertSeverity severity);
		bool CompleteAlertReview(Guid alertId, AlertSeverity severity, UserComment comment);
		bool CancelAlertReview(Guid alertId);

        /// <remarks>
        /// !!!!!!!!!!!! You should pass all needed cameras and all needed archives. Also you must use paging. See ACR-27499 !!!!!!!!!!!!!
        /// </remarks>
        [Obsolete("!!!!!!!!!!!! You should pass all needed cameras and all needed archives. Also you must use paging. See ACR-27499 !!!!!!!!!!!!!")]
        IEnumerable<IAlert> QueryAlerts(TimeRange rangeRaised);

        ITimezonesAutoRules AutoRules { get; }
	}
	
	////////////////////////////////////////////////////////////////////////////////
}
