/*
 * Names the owner of a set of automatic rules, either a detector event in a zone or a timezone in
 * a zone. It reads and replaces those rules through the host's rules persistence helper, and it
 * validates a macro against that owner before storing it.
 */
using System;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class AutomaticRulesTrigger : IAutomaticRulesTrigger
    {
        private readonly Host _sponsorHost;
        /// <summary>
        /// The OfDetector or OfTimezone instance is the key passed to the persistence helper for
        /// both lookup and replacement.
        /// </summary>
        private object _owner;

        public class OfDetector
        {
            public string Zone;
            public string Source;
            public string EventType;
        }

        public class OfTimezone
        {
            public string Zone;
            public Guid Timezone;
        }

        public AutomaticRulesTrigger(Detector2Event detectorEvent)
            : this(detectorEvent.Camera.Name, detectorEvent.EventSupplierName, detectorEvent.Name, detectorEvent.Camera.Host)
        {
        }

        public AutomaticRulesTrigger(Ray ray)
            : this(ray.Camera != null ? ray.Camera.Name : "", ray.Name, "Ray", ray.Host)
        {
        }

        public AutomaticRulesTrigger(string zone, string source, string eventType, IHost sponsorHost)
        {
            // Only a Host sponsor is kept; any other IHost leaves _sponsorHost null.
            _sponsorHost = sponsorHost as Host;
            _owner = new OfDetector {Zone = zone, Source = source, EventType = eventType};
        }

        public AutomaticRulesTrigger(string zone, Guid timezone, IHost sponsorHost)
        {
            _sponsorHost = sponsorHost as Host;
            _owner = new OfTimezone {Zone = zone, Timezone = timezone};
        }

        public IMacro GetAutomaticRules()
        {
            return _sponsorHost.RulesPersistenceHelper.FindRulesFor(_owner);
        }

        public void SetAutomaticRules(IMacro macro)
        {
            CheckRules(macro);
            _sponsorHost.RulesPersistenceHelper.ReplaceRulesFor(_owner, macro);
        }

        public object GetOwner()
        {
            return _owner;
        }

        private void CheckRules(IMacro macro)
        {
            // A null macro passes validation and is handed unchanged to ReplaceRulesFor.
            if (macro == null)
            {
                return;
            }

            var mode = macro.Mode as IAutoruleMacroMode;
            
            if(mode == null)
            {
                throw new ArgumentException("wrong macro Mode");
            }

            var ownerOfTimezone = _owner as OfTimezone;
            if(ownerOfTimezone != null)
            {
                ITimezoneMacroCondition condition = null;
                // Only the first condition is inspected; the loop breaks after one element, and an
                // empty set leaves condition null, which is rejected.
                foreach (var c in macro.Conditions.Values)
                {
                    condition = c as ITimezoneMacroCondition;
                    break;
                }
                if (condition == null || condition.TimezoneId != ownerOfTimezone.Timezone)
                {
                    throw new ArgumentException("wrong macro Conditions");
                }

                // The mode must name the same timezone and zone as the owner, in addition to the
                // matching condition.
                if(ownerOfTimezone.Timezone != mode.Timezone || ownerOfTimezone.Zone != mode.Zone)
                {
                    throw new ArgumentException("wrong macro Mode");
                }
            }
            else
            {
                var ownerOfDetecotor = _owner as OfDetector;
                if(ownerOfDetecotor != null)
                {
                    IDetectorMacroCondition condition = null;
                    foreach (var c in macro.Conditions.Values)
                    {
                        condition = c as IDetectorMacroCondition;
                        break;
                    }
                    // An empty condition EventType accepts any owner event type; for example,
                    // owner "Ray" matches condition "" or "Ray" but not "Motion". The Source must
                    // always match.
                    if (condition == null || ownerOfDetecotor.Source != condition.Source ||
                        condition.EventType != string.Empty && ownerOfDetecotor.EventType != condition.EventType )
                    {
                        throw new ArgumentException("wrong macro Conditions");
                    }
                    if (ownerOfDetecotor.Zone != mode.Zone)
                    {
                        throw new ArgumentException("wrong macro Mode");
                    }
                }
            }
        }
    }
}
