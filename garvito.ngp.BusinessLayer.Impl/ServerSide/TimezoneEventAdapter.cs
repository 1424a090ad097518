/*
 * Adapts a time zone boundary event to IEventsAdapter. Type is fixed at 128, ObjectId at 0 and
 * HasHappened at false, and the begin and end flags follow the event's boundary value.
 * MakeCondition pairs the zone string passed to the constructor with the event's own zone value.
 */
namespace garvito.ngp.BusinessLayer.Impl.ServerSide
{
	using System;

	using Drarerex.Localization;

	using garvito.ngp.Common;

	using Drarerex.Ngp.BusinessLayer;

	using Notification = garvito.ru.Notification;
	using garvito.ru.NVRBL;

	internal class TimezoneEventAdapter : IEventsAdapter
	{
		private readonly TimezonesEvent _original;
		private readonly string _zone;

		public TimezoneEventAdapter(TimezonesEvent original, string zone)
		{
			_original = original;
			_zone = zone;
		}

		public TimezonesEvent Original
		{
			get { return _original; }
		}

		#region IEventsAdapter nembers

		public Notification.Guid Id
		{
			get { return _original.Id; }
		}

		public string Source
		{
			get { return _original.Zone.ToString(); }
		}

		public short ObjectId
		{
			get { return 0; }
		}

		public Notification.DateTime When
		{
			get { return _original.Timestamp; }
		}

		public int Type
		{
			get { return 128; }
		}

		public bool HasHappened
		{
			// Time zone events are reported only through the begun and finished boundaries.
			get { return false; }
		}

		public bool HasBegun
		{
			get { return _original.Boundary == TimezonesBoundary.TimezoneBegun; }
		}

		public bool HasEnded
		{
			get { return _original.Boundary == TimezonesBoundary.TimezoneFinished; }
		}

		public RuleCondition MakeCondition()
		{
			// Converting the event's zone value to a System.Guid throws if that value is not a
			// form the Guid constructor accepts.
			return new TimezoneCondition(_zone, new System.Guid(_original.Zone.value));
		}

		#endregion
	}
}
