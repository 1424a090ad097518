/*
 * Defines the XML-serialisable rule model: a relay-switching action, conditions that decide
 * whether two conditions are the same, groups of rules bound to a condition, and rules pairing an
 * id with an action. XmlInclude on the base condition and group types lets the serializer accept
 * the derived types. Each class keeps a parameterless constructor for deserialization.
 */
namespace garvito.ngp.BusinessLayer.Impl
{
	using System.Collections.Generic;
	using System.Xml.Serialization;

	public class RelayAction : Action
	{
		string _relay;
		System.TimeSpan _timeout;

		public string Relay
		{ get { return _relay; } set { _relay = value; } }

		/// <summary>
		/// Timeout is serialised through this string; for example 90 seconds is written as 00:01:30
		/// and read back with TimeSpan.Parse, which throws on text it cannot parse.
		/// </summary>
		[XmlElement(ElementName = "Timeout")]
		public string TimeoutStr
		{
			get { return _timeout.ToString(); }
			set { _timeout = System.TimeSpan.Parse(value); }
		}

		[XmlIgnore]
		public System.TimeSpan Timeout
		{ get { return _timeout; } set { _timeout = value; } }

		/// <summary>
		/// The relay name is passed through ObjectName.UnqualifyHost with the sponsor host, and the
		/// switch duration becomes the timeout.
		/// </summary>
		public RelayAction(garvito.ngp.BusinessLayer.RuleAction.SwitchRelay a, string sponsorHost)
		{
			_relay = garvito.ngp.Common.ObjectName.UnqualifyHost(a.Relay.Name, sponsorHost);
			_timeout = a.Duration;
		}

		public RelayAction() { }

		public override garvito.ru.ORM.RuleActionType ActionType()
		{
			return garvito.ru.ORM.RuleActionType.SwitchRelay;
		}

		/// <summary>
		/// Equal when both relay name and timeout match; the other object must be a RelayAction or
		/// a subclass of it.
		/// </summary>
		public override bool Equals(object other)
		{
			RelayAction a = other as RelayAction;
			return a != null && _relay == a._relay && _timeout == a._timeout;
		}

		public override object Clone()
		{
			RelayAction a = new RelayAction();
			a._relay = _relay;
			a._timeout = _timeout;
			return a;
		}
	}

	[XmlInclude(typeof(DetectorSimpleRuleCondition))]
	[XmlInclude(typeof(TimezoneCondition))]
	public class RuleCondition
	{
		/// <summary>
		/// The base condition matches nothing, so only the derived condition types can match.
		/// </summary>
		public virtual bool Matches(RuleCondition condition)
		{
			return false;
		}
	}

	public class DetectorSimpleRuleCondition : RuleCondition
	{
		string _detectorEngineUid;
		public string DetectorEngineUid
		{ get { return _detectorEngineUid; } set { _detectorEngineUid = value; } }

		int _detectorId;
		public int DetectorId
		{ get { return _detectorId; } set { _detectorId = value; } }

		public DetectorSimpleRuleCondition() { }

		public override bool Matches(RuleCondition condition)
		{
			DetectorSimpleRuleCondition cond = condition as DetectorSimpleRuleCondition;
			// A condition of another type never matches, even with equal field values.
			if (cond == null)
				return false;
			return _detectorEngineUid == cond._detectorEngineUid
				&& _detectorId == cond._detectorId;
		}
	}

	public class TimezoneCondition : RuleCondition
	{
		string _zone;
		System.Guid _timezone;

		public TimezoneCondition() { }

		public TimezoneCondition(string zone, System.Guid timezone)
		{
			_zone = zone;
			_timezone = timezone;
		}

		public string Zone
		{ get { return _zone; } set { _zone = value; } }

		public System.Guid Timezone
		{ get { return _timezone; } set { _timezone = value; } }

		public override bool Matches(RuleCondition condition)
		{
			TimezoneCondition cond = condition as TimezoneCondition;
			// string.Equals lets two null zones match each other.
			return cond != null && string.Equals(_zone, cond._zone) && _timezone.Equals(cond._timezone);
		}
	}

	[XmlInclude(typeof(RulesGroupEx))]
	public class RulesGroup
	{
		public bool OnlyIfArmed;
		public RuleCondition Condition;
		public List<Rule> Rules;

		public RulesGroup()
			: this(false, null, null) { }

		public RulesGroup(bool onlyIfArmed, RuleCondition cond, List<Rule> rules)
		{
			OnlyIfArmed = onlyIfArmed;
			Condition = cond;
			Rules = rules;
		}
	}

	public class RulesGroupEx : RulesGroup
	{
		public System.Guid Timezone;

		public RulesGroupEx() { }

		/// <summary>
		/// Shares the original group's condition object and rules list rather than copying them.
		/// </summary>
		public RulesGroupEx(RulesGroup group, System.Guid tz)
			: base(group.OnlyIfArmed, group.Condition, group.Rules)
		{
			this.Timezone = tz;
		}
	}

	public class Rule
	{
		/// <summary>
		/// Guid.Empty until an id is assigned.
		/// </summary>
		private System.Guid _id = System.Guid.Empty;
		public System.Guid Id
		{ get { return _id; } set { _id = value; } }

		Action _action;
		public Action Action
		{ get { return _action; } set { _action = value; } }

		public Rule() { }
	}
}
