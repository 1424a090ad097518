/*
 * A macro rule that holds two keyed sets of child rules, Rules and TimeoutRules, plus a Timeout.
 * The child rules may themselves be action, wait or after-previous rules, so the tree is walked
 * recursively. FindActions collects matching actions depth first, and ResetPaths pushes path
 * strings down the tree. Clone, the XML methods and Equals each cover Path, Timeout and both
 * dictionaries. Both dictionaries are created as VarietyDictionary with MacroRuleXmlAdapter, and
 * the XML and Equals code casts them back to that type. Assigning another IDictionary type to
 * Rules or TimeoutRules therefore makes those casts throw InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Text;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <impl_for>IMacroAfterPreviousRule</impl_for>
    /// <seealso cref="garvito.ngp.BusinessLayer.Impl.MacroRule"/>
    /// <seealso cref="garvito.ngp.BusinessLayer.IMacroAfterPreviousRule"/>
    public class MacroAfterPreviousRule : MacroRule, IMacroAfterPreviousRule
    {
        /// <impl_for>IMacroAfterPreviousRule.Rules</impl_for>
        public IDictionary<ushort, object> Rules { get; set; }

        /// <impl_for>IMacroAfterPreviousRule.TimeoutRules</impl_for>
        public IDictionary<ushort, object> TimeoutRules { get; set; }

        /// <impl_for>IMacroAfterPreviousRule.Timeout</impl_for>
        public TimeSpan Timeout { get; set; }

        /// <summary>
        /// A fresh rule has empty dictionaries and a zero timeout.
        /// </summary>
        public MacroAfterPreviousRule()
        {
            Rules = new VarietyDictionary<ushort, object, MacroRuleXmlAdapter>();
            TimeoutRules = new VarietyDictionary<ushort, object, MacroRuleXmlAdapter>();
            Timeout = TimeSpan.Zero;
        }

        /// <seealso cref="IMacroAfterPreviousRule"/>
        public MacroAfterPreviousRule(IMacroAfterPreviousRule rule)
        {
            // Rebuilds a concrete rule from any IMacroAfterPreviousRule. Every child value goes
            // through MacroRule.Convert, so the new dictionaries hold converted objects rather
            // than the source's own instances. Path is not copied here.
            Timeout = new TimeSpan(rule.Timeout.Ticks);
            Rules = new VarietyDictionary<ushort, object, MacroRuleXmlAdapter>();
            TimeoutRules = new VarietyDictionary<ushort, object, MacroRuleXmlAdapter>();

            foreach (KeyValuePair<ushort, object> kvp in rule.Rules)
                Rules.Add(kvp.Key, MacroRule.Convert(kvp.Value));
            foreach (KeyValuePair<ushort, object> kvp in rule.TimeoutRules)
                TimeoutRules.Add(kvp.Key, MacroRule.Convert(kvp.Value));
        }

        /// <impl_for>IMacroRule.FindActions</impl_for>
        /// <seealso cref="IMacroRule.FindActions"/>
        /// <seealso cref="IMacroAfterPreviousRule.Rules"/>
        public IList<T> FindActions<T>()
        {
            // Walks Rules first, then TimeoutRules, in each dictionary's value order. It appends
            // every MacroActionRule whose Action is a T and recurses into nested wait and
            // after-previous rules. Any other child type adds nothing.
            List<T> actions = new List<T>();

            foreach (object eventru in Rules.Values)
            {
                // The "is T" test filters by action type. For example, with T set to an action
                // interface, only actions that implement it are returned.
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
            // Each child gets a path built from this path, a section prefix and its key. For
            // example, with path "M", Rules key 3 becomes "M/E:3" and TimeoutRules key 1 becomes
            // "M/T:1". A child that is not a MacroRule throws InvalidCastException.
            this.Path = path;

            foreach (KeyValuePair<ushort, object> kvp in Rules)
                ((MacroRule)kvp.Value).ResetPaths(path + "/E:" + kvp.Key.ToString());
            foreach (KeyValuePair<ushort, object> kvp in TimeoutRules)
                ((MacroRule)kvp.Value).ResetPaths(path + "/T:" + kvp.Key.ToString());
        }

        /// <impl_for>ICloneable.Clone</impl_for>
        /// <seealso cref="IMacroRule.Path"/>
        /// <seealso cref="IMacroAfterPreviousRule.TimeoutRules"/>
        /// <seealso cref="IMacroAfterPreviousRule.Timeout"/>
        public override System.Object Clone()
        {
            // Builds a deep copy: every child is cloned through its own Clone, so changing the
            // copy's children leaves this rule's children unchanged. Path must be non-null,
            // because Path.Clone is called on it.
            MacroAfterPreviousRule result = new MacroAfterPreviousRule();
            result.Path = (string)this.Path.Clone();
            result.Timeout = new TimeSpan(Timeout.Ticks);

            foreach (KeyValuePair<ushort, object> kvp in Rules)
                result.Rules.Add(kvp.Key, ((MacroRule)kvp.Value).Clone());
            foreach (KeyValuePair<ushort, object> kvp in TimeoutRules)
                result.TimeoutRules.Add(kvp.Key, ((MacroRule)kvp.Value).Clone());

            return result;
        }

        /// <impl_for>IMacroRule.TakeDataFromXml</impl_for>
        /// <seealso cref="IMacroRule.TakeDataFromXml"/>
        /// <seealso cref="IMacroAfterPreviousRule.TimeoutRules"/>
        /// <seealso cref="IMacroAfterPreviousRule.Timeout"/>
        public override void TakeDataFromXml(XmlReader reader)
        {
            // Reads child elements in any order until the reader is no longer on a start element.
            // Any element it does not recognise is skipped. The reader must therefore start
            // positioned on the first child element.
            while (reader.IsStartElement())
            {
                if (reader.Name == "Path")
                    Path = reader.ReadElementString("Path");
                else if (reader.Name == "Rules")
                    ((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)Rules).ReadXml(reader);
                else if (reader.Name == "TimeoutRules")
                    ((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)TimeoutRules).ReadXml(reader);
                else if (reader.Name == "Timeout")
                    Timeout = TimeSpan.Parse(reader.ReadElementString("Timeout"));
                else
                    reader.Skip();
            }
        }

        /// <impl_for>IMacroRule.DumpDataToXml</impl_for>
        /// <seealso cref="IMacroRule.DumpDataToXml"/>
        public override void DumpDataToXml(XmlWriter writer)
        {
            // Writes Path, Rules, TimeoutRules and Timeout in that order. The reader accepts any
            // order, so this order only matters to other consumers of the XML.
            writer.WriteElementString("Path", Path);
            writer.WriteStartElement("Rules");
            ((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)Rules).WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("TimeoutRules");
            ((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)TimeoutRules).WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteElementString("Timeout", Timeout.ToString());
        }

        /// <impl_for>IUnlimitItem.Equals</impl_for>
        /// <seealso cref="IUnlimitItem.Equals"/>
        /// <seealso cref="IMacroAfterPreviousRule.TimeoutRules"/>
        /// <seealso cref="IMacroAfterPreviousRule.Timeout"/>
        public override bool Equals(MacroRule other)
        {
            // Returns false at the first field that differs. Path is compared with string ==,
            // which checks content. Both dictionaries are compared through
            // VarietyDictionary.Equals.
            MacroAfterPreviousRule otherRule = other as MacroAfterPreviousRule;
            if(otherRule == null) return false;
            if(Path != otherRule.Path) return false;
            if(!Timeout.Equals(otherRule.Timeout)) return false;
            if(!((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)Rules).Equals((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)otherRule.Rules)) return false;
            if(!((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)TimeoutRules).Equals((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)otherRule.TimeoutRules)) return false;


            return true;
        }

    }

} // namespace garvito.ngp.BusinessLayer.Impl
