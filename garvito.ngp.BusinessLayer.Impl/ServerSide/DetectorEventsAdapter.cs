/*
 * Wraps a detector event in the IEventsAdapter shape. Most members read the event's fields
 * directly, while its type string and alert state are mapped onto the interface's numeric type and
 * begin/end flags. The host name captured at construction is used later, when MakeCondition strips
 * that host from the event's source id.
 */
namespace garvito.ngp.BusinessLayer.Impl.ServerSide
{
	using System;
	using System.Linq;

	using Drarerex.Localization;

	using Drarerex.Ngp.BusinessLayer;
	using garvito.ngp.Common;

	using MMSS = garvito.ru.MMSS;
	using DetectorEvents = garvito.ru.MMSS.DetectorEvent;

	internal class DetectorEventsAdapter : IEventsAdapter
	{
		private readonly garvito.ru.MMSS.DetectorEvent _original;
		
		private readonly string _sponsorHost;

		public DetectorEventsAdapter(DetectorEvents original, IHost host)
		{
			_original = original;
			_sponsorHost = host.Name;
		}

		public DetectorEvents Original
		{
			get { return _original; }
		}



		#region IEventsAdapter nembers

		public garvito.ru.Notification.Guid Id
		{
			get { return _original.Id; }
		}

		public string Source
		{
			get { return _original.SourceId; }
		}

		public short ObjectId
		{
			get {
				return _original.DetectorId; }
		}

		public garvito.ru.Notification.DateTime When
		{
			get { return _original.TimeStamp; }
		}

		public int Type
		{
			get {
				string type = _original.Type;
				// The checks run in this order, so a type containing both "Audio" and "Ray" gives
				// 32. Only the exact text "Unknown" gives 0, and any other text falls through to
				// 16.
				if (type.Contains("Audio")) return 32;
				if (type == "Unknown") return 0;
				if (type.Contains("Ray")) return 64;
				return 16;
			}
		}

		public bool HasHappened
		{
			get
			{
				// An AlertNormal state counts as an event that happened, not one that began or
				// ended.
				return MMSS.EAlertState.AlertNormal == _original.Alert;
			}
		}

		public bool HasBegun
		{
			get
			{
				return MMSS.EAlertState.AlertOn == _original.Alert;
			}
		}

		public bool HasEnded
		{
			get
			{
				return MMSS.EAlertState.AlertOff == _original.Alert;
			}
		}

		public RuleCondition MakeCondition()
		{
			var result = new DetectorSimpleRuleCondition();
			

			// The same source id exposed by Source goes through ObjectName.UnqualifyHost, together
			// with the host name taken in the constructor.
			result.DetectorEngineUid = ObjectName.UnqualifyHost(_original.SourceId, _sponsorHost);
			result.DetectorId = _original.DetectorId;

			return result;
		}

		#endregion
	}
}
