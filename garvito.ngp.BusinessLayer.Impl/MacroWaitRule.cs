/*
 * A macro rule that waits on a keyed set of Conditions and holds two sets of follow-up rules,
 * EventRules and TimeoutRules, plus a Timeout. Conditions use MacroCondition and
 * MacroConditionXmlAdapter, while the rule sets use MacroRule and MacroRuleXmlAdapter. FindActions
 * searches only the two rule sets, and ResetPaths gives paths to conditions and rules alike. Clone
 * deep-copies all three dictionaries. XML is read in a fixed order that mirrors the order
 * DumpDataToXml writes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <impl_for>IMacroWaitRule</impl_for>
    /// <seealso cref="garvito.ngp.BusinessLayer.Impl.MacroRule"/>
    /// <seealso cref="garvito.ngp.BusinessLayer.IMacroWaitRule"/>
    public class MacroWaitRule : MacroRule, IMacroWaitRule
    {
        /// <impl_for>IMacroWaitRule.Conditions</impl_for>
        public IDictionary<ushort, object> Conditions { get; set; }

        /// <impl_for>IMacroWaitRule.EventRules</impl_for>
        public IDictionary<ushort, object> EventRules { get; set; }

        /// <impl_for>IMacroWaitRule.TimeoutRules</impl_for>
        public IDictionary<ushort, object> TimeoutRules { get; set; }

        /// <impl_for>IMacroWaitRule.Timeout</impl_for>
        public TimeSpan Timeout { get; set; }

        /// <summary>
        /// Starts with empty dictionaries and a MaxValue timeout.
        /// </summary>
        public MacroWaitRule()
        {
            Conditions = new VarietyDictionary<ushort, object, MacroConditionXmlAdapter>();
            EventRules = new VarietyDictionary<ushort, object, MacroRuleXmlAdapter>();
            TimeoutRules = new VarietyDictionary<ushort, object, MacroRuleXmlAdapter>();
            Timeout = TimeSpan.MaxValue;
        }

        /// <seealso cref="IMacroWaitRule"/>
        public MacroWaitRule(IMacroWaitRule rule)
        {
            // Copies the timeout and converts each entry. Conditions go through
            // MacroCondition.Convert and rules through MacroRule.Convert. Path is not copied.
            Timeout = new TimeSpan(rule.Timeout.Ticks);
            Conditions = new VarietyDictionary<ushort, object, MacroConditionXmlAdapter>();
            EventRules = new VarietyDictionary<ushort, object, MacroRuleXmlAdapter>();
            TimeoutRules = new VarietyDictionary<ushort, object, MacroRuleXmlAdapter>();

            foreach (KeyValuePair<ushort, object> kvp in rule.Conditions)
            {
                Conditions.Add(kvp.Key, MacroCondition.Convert(kvp.Value));
            }
            foreach (KeyValuePair<ushort, object> kvp in rule.EventRules)
            {
                EventRules.Add(kvp.Key, MacroRule.Convert(kvp.Value));
            }
            foreach (KeyValuePair<ushort, object> kvp in rule.TimeoutRules)
            {
                TimeoutRules.Add(kvp.Key, MacroRule.Convert(kvp.Value));
            }
        }

        /// <impl_for>IMacroRule.FindActions</impl_for>
        /// <seealso cref="IMacroRule.FindActions"/>
        /// <seealso cref="IMacroWaitRule.EventRules"/>
        /// <seealso cref="IMacroWaitRule.TimeoutRules"/>
        public IList<T> FindActions<T>()
        {
            // Conditions are never searched; only event rules and then timeout rules supply
            // actions. Nested wait and after-previous rules are searched recursively.
            List<T> actions = new List<T>();

            foreach (object eventru in EventRules.Values)
            {
                if (eventru is MacroActionRule && ((MacroActionRule)eventru).Action is T)
                    actions.Add((T)((MacroActionRule)eventru).Action);
                else if (eventru is MacroWaitRule)
                    actions.AddRange(((MacroWaitRule)eventru).FindActions<T>());
                else if (eventru is MacroAfterPreviousRule)
                    actions.AddRange(((MacroAfterPreviousRule)eventru).FindActions<T>());
            }
            foreach (object timeoutru in TimeoutRules.Values)
            {
                if (timeoutru is MacroActionRule && ((MacroActionRule)timeoutru).Action is T)
                    actions.Add((T)((MacroActionRule)timeoutru).Action);
                else if (timeoutru is MacroWaitRule)
                    actions.AddRange(((MacroWaitRule)timeoutru).FindActions<T>());
                else if (timeoutru is MacroAfterPreviousRule)
                    actions.AddRange(((MacroAfterPreviousRule)timeoutru).FindActions<T>());
            }

            return actions;
        }

        /// <impl_for>IMacroRule.ResetPaths</impl_for>
        /// <seealso cref="IMacroRule.ResetPaths"/>
        public override void ResetPaths(string path)
        {
            // Conditions get "/C:", event rules "/E:" and timeout rules "/T:" before their key.
            // For example, with path "W", condition 0 becomes "W/C:0" and event rule 4 becomes
            // "W/E:4".
            this.Path = path;

            foreach (KeyValuePair<ushort, object> kvp in Conditions)
                ((MacroCondition)kvp.Value).ResetPaths(path + "/C:" + kvp.Key.ToString());
            foreach (KeyValuePair<ushort, object> kvp in EventRules)
                ((MacroRule)kvp.Value).ResetPaths(path + "/E:" + kvp.Key.ToString());
            foreach (KeyValuePair<ushort, object> kvp in TimeoutRules)
                ((MacroRule)kvp.Value).ResetPaths(path + "/T:" + kvp.Key.ToString());

        }

        /// <impl_for>ICloneable.Clone</impl_for>
        /// <seealso cref="IMacroRule.Path"/>
        public override System.Object Clone()
        {
            // Each condition and rule is cloned through its own Clone. Path must be non-null,
            // because Path.Clone is called on it.
            MacroWaitRule result = new MacroWaitRule();
            result.Path = (string)this.Path.Clone();
            result.Timeout = new TimeSpan(Timeout.Ticks);

            foreach (KeyValuePair<ushort, object> kvp in Conditions)
                result.Conditions.Add(kvp.Key, ((MacroCondition)kvp.Value).Clone());

            foreach (KeyValuePair<ushort, object> kvp in EventRules)
                result.EventRules.Add(kvp.Key, ((MacroRule)kvp.Value).Clone());

            foreach (KeyValuePair<ushort, object> kvp in TimeoutRules)
                result.TimeoutRules.Add(kvp.Key, ((MacroRule)kvp.Value).Clone());

            return result;
        }

        /// <impl_for>IMacroRule.TakeDataFromXml</impl_for>
        /// <seealso cref="IMacroRule.TakeDataFromXml"/>
        /// <seealso cref="IMacroWaitRule.Conditions"/>
        /// <seealso cref="IMacroWaitRule.EventRules"/>
        /// <seealso cref="IMacroWaitRule.TimeoutRules"/>
        public override void TakeDataFromXml(XmlReader reader)
        {
            // The order is fixed: Path, Timeout, conditions, event rules, then timeout rules. This
            // matches the order DumpDataToXml writes.
            Path = reader.ReadElementString("Path");
            Timeout = TimeSpan.Parse(reader.ReadElementString("Timeout"));

            ((VarietyDictionary<ushort, object, MacroConditionXmlAdapter>)Conditions).ReadXml(reader);
            ((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)EventRules).ReadXml(reader);
            ((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)TimeoutRules).ReadXml(reader);
        }
        /// <impl_for>IMacroRule.DumpDataToXml</impl_for>
        /// <seealso cref="IMacroRule.DumpDataToXml"/>
        public override void DumpDataToXml(XmlWriter writer)
        {
            writer.WriteElementString("Path", Path);
            writer.WriteElementString("Timeout", Timeout.ToString());
            // Conditions are written inside an element named "TriggerConditions", not
            // "Conditions".
            writer.WriteStartElement("TriggerConditions");
            ((VarietyDictionary<ushort, object, MacroConditionXmlAdapter>)this.Conditions).WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("EventRules");
            ((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)EventRules).WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("TimeoutRules");
            ((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)TimeoutRules).WriteXml(writer);
            writer.WriteEndElement();
        }

        /// <impl_for>IUnlimitItem.Equals</impl_for>
        /// <seealso cref="IUnlimitItem.Equals"/>
        /// <seealso cref="IMacroWaitRule.Conditions"/>
        /// <seealso cref="IMacroWaitRule.EventRules"/>
        /// <seealso cref="IMacroWaitRule.TimeoutRules"/>
        public override bool Equals(MacroRule other)
        {
            // Checks type, Path and Timeout first. It then compares the three dictionaries through
            // VarietyDictionary.Equals and stops at the first difference.
            MacroWaitRule otherRule = other as MacroWaitRule;
            if(otherRule == null) return false;
            if(Path != otherRule.Path) return false;
            if(!Timeout.Equals(otherRule.Timeout)) return false;
            if(!((VarietyDictionary<ushort, object, MacroConditionXmlAdapter>)Conditions).Equals((VarietyDictionary<ushort, object, MacroConditionXmlAdapter>)otherRule.Conditions)) return false;
            if(!((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)EventRules).Equals((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)otherRule.EventRules)) return false;
            if(!((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)TimeoutRules).Equals((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)otherRule.TimeoutRules)) return false;


            return true;
        }

    }

} // namespace garvito.ngp.BusinessLayer.Impl
