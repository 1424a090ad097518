/*
 * A macro rule that pairs a Check object with two keyed sets of child rules, SuccessRules and
 * FailureRules. The check is built and serialized through RuleCheck, and the children through
 * MacroRule and VarietyDictionary with MacroRuleXmlAdapter. FindActions and ResetPaths recurse
 * into both child sets. Clone, XML reading and writing, and Equals cover Path, Check and both
 * dictionaries. Unlike the after-previous rule, XML is read in a fixed sequence, so the reader's
 * order must match the writer's.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <impl_for>IMacroCheckRule</impl_for>
    /// <seealso cref="garvito.ngp.BusinessLayer.Impl.MacroRule"/>
    /// <seealso cref="garvito.ngp.BusinessLayer.IMacroCheckRule"/>
    public class MacroCheckRule : MacroRule, IMacroCheckRule
    {
        /// <impl_for>IMacroCheckRule.Check</impl_for>
        public object Check { get; set; }

        /// <impl_for>IMacroCheckRule.SuccessRules</impl_for>
        public IDictionary<ushort, object> SuccessRules { get; set; }

        /// <impl_for>IMacroCheckRule.FailureRules</impl_for>
        public IDictionary<ushort, object> FailureRules { get; set; }

        /// <summary>
        /// Check starts as null. Clone and Equals cast Check to RuleCheck and call methods on it,
        /// so a check must be assigned before either is used.
        /// </summary>
        public MacroCheckRule()
        {
            Check = null;
            SuccessRules = new VarietyDictionary<ushort, object, MacroRuleXmlAdapter>();
            FailureRules = new VarietyDictionary<ushort, object, MacroRuleXmlAdapter>();
        }

        /// <seealso cref="IMacroCheckRule"/>
        public MacroCheckRule(IMacroCheckRule rule)
        {
            // The check is converted through RuleCheck.Convert and each child through
            // MacroRule.Convert, giving concrete objects in the new dictionaries. Path is not
            // copied.
            Check = RuleCheck.Convert(rule.Check);            
            SuccessRules = new VarietyDictionary<ushort, object, MacroRuleXmlAdapter>();
            FailureRules = new VarietyDictionary<ushort, object, MacroRuleXmlAdapter>();

            foreach (KeyValuePair<ushort, object> kvp in rule.SuccessRules)
                SuccessRules.Add(kvp.Key, MacroRule.Convert(kvp.Value));
            foreach (KeyValuePair<ushort, object> kvp in rule.FailureRules)
                FailureRules.Add(kvp.Key, MacroRule.Convert(kvp.Value));
        }

        /// <impl_for>IMacroRule.FindActions</impl_for>
        /// <seealso cref="IMacroRule.FindActions"/>
        /// <seealso cref="IMacroCheckRule.SuccessRules"/>
        /// <seealso cref="IMacroCheckRule.FailureRules"/>
        public IList<T> FindActions<T>()
        {
            // Success children are scanned before failure children. Actions of type T come from
            // MacroActionRule children, and nested wait and after-previous rules are searched
            // recursively. Other child types, including nested check rules, add nothing.
            List<T> actions = new List<T>();

            foreach (object successRule in SuccessRules.Values)
            {
                if (successRule is MacroActionRule && ((MacroActionRule)successRule).Action is T)
                    actions.Add((T)((MacroActionRule)successRule).Action);
                else if (successRule is MacroWaitRule)
                    actions.AddRange(((MacroWaitRule)successRule).FindActions<T>());
                else if (successRule is MacroAfterPreviousRule)
                    actions.AddRange(((MacroAfterPreviousRule)successRule).FindActions<T>());
            }
            foreach (object failureRule in FailureRules.Values)
            {
                if (failureRule is MacroActionRule && ((MacroActionRule)failureRule).Action is T)
                    actions.Add((T)((MacroActionRule)failureRule).Action);
                else if (failureRule is MacroWaitRule)
                    actions.AddRange(((MacroWaitRule)failureRule).FindActions<T>());
                else if (failureRule is MacroAfterPreviousRule)
                    actions.AddRange(((MacroAfterPreviousRule)failureRule).FindActions<T>());
            }

            return actions;
        }

        /// <impl_for>IMacroRule.ResetPaths</impl_for>
        /// <seealso cref="IMacroRule.ResetPaths"/>
        public override void ResetPaths(string path)
        {
            // Success children use the "/E:" prefix and failure children the "/T:" prefix. For
            // example, with path "M", success key 2 becomes "M/E:2" and failure key 2 becomes
            // "M/T:2". The Check object is not given a path.
            this.Path = path;

            foreach (KeyValuePair<ushort, object> kvp in SuccessRules)
                ((MacroRule)kvp.Value).ResetPaths(path + "/E:" + kvp.Key.ToString());
            foreach (KeyValuePair<ushort, object> kvp in FailureRules)
                ((MacroRule)kvp.Value).ResetPaths(path + "/T:" + kvp.Key.ToString());
        }

        /// <impl_for>ICloneable.Clone</impl_for>
        /// <seealso cref="IMacroCheckRule.Check"/>
        /// <seealso cref="IMacroCheckRule.SuccessRules"/>
        /// <seealso cref="IMacroCheckRule.FailureRules"/>
        /// <seealso cref="ICloneable.Clone"/>
        public override object Clone()
        {
            // Path is assigned by reference, which is enough for an immutable string. The check
            // and every child are cloned, so the copy's nested rules are independent of this
            // rule's.
            MacroCheckRule result = new MacroCheckRule();
            result.Path = this.Path;
            result.Check = ((RuleCheck)this.Check).Clone(); 
            foreach (KeyValuePair<ushort, object> kvp in SuccessRules)
                result.SuccessRules.Add(kvp.Key, ((MacroRule)kvp.Value).Clone());
            foreach (KeyValuePair<ushort, object> kvp in FailureRules)
                result.FailureRules.Add(kvp.Key, ((MacroRule)kvp.Value).Clone());

            return result;
        }

        /// <impl_for>IMacroRule.TakeDataFromXml</impl_for>
        /// <seealso cref="IMacroRule.TakeDataFromXml"/>
        /// <seealso cref="IMacroCheckRule.Check"/>
        /// <seealso cref="IMacroCheckRule.SuccessRules"/>
        /// <seealso cref="IMacroCheckRule.FailureRules"/>
        public override void TakeDataFromXml(XmlReader reader)
        {
            // The order is fixed: Path, then the check through RuleCheck.Deserialize, then success
            // rules, then failure rules. Any other order in the XML fails or misassigns data.
            Path = reader.ReadElementString("Path");
            Check = RuleCheck.Deserialize(reader);
            ((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)SuccessRules).ReadXml(reader);
            ((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)FailureRules).ReadXml(reader);
        }
        /// <impl_for>IMacroRule.DumpDataToXml</impl_for>
        /// <seealso cref="IMacroRule.DumpDataToXml"/>
        public override void DumpDataToXml(XmlWriter writer)
        {
            // The writer emits the same sequence the reader expects: Path, the serialized check, a
            // SuccessRules element and a FailureRules element.
            writer.WriteElementString("Path", Path);
            RuleCheck.Serialize(writer, this.Check);
            writer.WriteStartElement("SuccessRules");
            ((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)SuccessRules).WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("FailureRules");
            ((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)FailureRules).WriteXml(writer);
            writer.WriteEndElement();
        }

        /// <impl_for>IUnlimitItem.Equals</impl_for>
        /// <seealso cref="IUnlimitItem.Equals"/>
        /// <seealso cref="IMacroCheckRule.Check"/>
        /// <seealso cref="IMacroCheckRule.SuccessRules"/>
        /// <seealso cref="IMacroCheckRule.FailureRules"/>
        public override bool Equals(MacroRule other)
        {
            // The && chain stops at the first mismatch. Check comparison is delegated to
            // RuleCheck.Equals, and the dictionaries to VarietyDictionary.Equals.
            MacroCheckRule otherRule = other as MacroCheckRule;
            if(otherRule == null) return false;
            return Path == otherRule.Path 
                && ((RuleCheck)this.Check).Equals((RuleCheck)otherRule.Check) 
                && ((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)SuccessRules).Equals((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)otherRule.SuccessRules)
                && ((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)FailureRules).Equals((VarietyDictionary<ushort, object, MacroRuleXmlAdapter>)otherRule.FailureRules) ;
        }

    }

} // namespace garvito.ngp.BusinessLayer.Impl
