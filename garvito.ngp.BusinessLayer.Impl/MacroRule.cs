/*
 * Rule objects share a Path string and each kind supplies cloning, comparison, path resetting and
 * XML reading and writing. Convert turns any object implementing one of the rule interfaces into
 * the matching concrete class. The action rule keeps a lifetime, cancel conditions keyed by ushort
 * in a VarietyDictionary driven by MacroConditionXmlAdapter, and an Action. It writes and reads
 * Path, Timeout, the cancel conditions and an ActionHolder element, in that order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.IO;


namespace garvito.ngp.BusinessLayer.Impl
{
    public abstract class MacroRule : IEquatable<MacroRule>, ICloneable
    {
        /// <summary>
        /// Starts as "" so a rule built without a path can still be cloned and compared.
        /// </summary>
        public string Path = "";

        protected MacroRule()
        {

        }

        public abstract void ResetPaths(string path);
        public abstract object Clone();
        public abstract bool Equals(MacroRule other);
        public abstract void TakeDataFromXml(System.Xml.XmlReader reader);
        public abstract void DumpDataToXml(System.Xml.XmlWriter writer);

        /// <summary>
        /// Interfaces are tested in a fixed order and the first match wins, so an object
        /// implementing both the action and wait interfaces becomes a MacroActionRule; null or any
        /// other object throws ArgumentException.
        /// </summary>
        public static MacroRule Convert(object iRule)
        {   
            IMacroActionRule actionRule = iRule as IMacroActionRule;
            if (actionRule != null)
            {
                return new MacroActionRule(actionRule);
            }

            IMacroWaitRule waitRule = iRule as IMacroWaitRule;
            if (waitRule != null)
            {
                return new MacroWaitRule(waitRule);
            }

            IMacroAfterPreviousRule afterRule = iRule as IMacroAfterPreviousRule;
            if (afterRule != null)
            {
                return new MacroAfterPreviousRule(afterRule);
            }

            IMacroTimeoutRule timeoutRule = iRule as IMacroTimeoutRule;
            if (timeoutRule != null)
            {
                return new MacroTimeoutRule(timeoutRule);
            }

            IMacroCheckRule checkRule = iRule as IMacroCheckRule;
            if (checkRule != null)
            {
                return new MacroCheckRule(checkRule);
            }

            IMacroAbortRule abortRule = iRule as IMacroAbortRule;
            if(abortRule != null)
            {
               return new MacroAbortRule(abortRule);
            }

            throw new ArgumentException("Invalid 'iRule' argument.");
        }
    }

    public class MacroActionRule : MacroRule, IMacroActionRule
    {
        public TimeSpan MaxLifeTime { get; set; }
        public IDictionary<UInt16, Object> CancelConditions { get; set; }
        public Object Action { get; set; }

        public MacroActionRule()
        {
            MaxLifeTime = TimeSpan.Zero;
            CancelConditions = new VarietyDictionary<ushort, object, MacroConditionXmlAdapter>();
            Action = null;
        }

        /// <summary>
        /// Cancel conditions and the action are rebuilt through their own Convert methods, while
        /// Path keeps its initial empty string until ResetPaths sets it.
        /// </summary>
        public MacroActionRule(IMacroActionRule rule)
        {
            MaxLifeTime = new TimeSpan(rule.MaxLifeTime.Ticks);
            CancelConditions = new VarietyDictionary<ushort, object, MacroConditionXmlAdapter>();

            foreach(KeyValuePair<UInt16, Object> pair in rule.CancelConditions)
            {
                CancelConditions.Add(pair.Key, MacroCondition.Convert(pair.Value));
            }

            Action = garvito.ngp.BusinessLayer.Impl.Action.Convert(rule.Action);
        }

        /// <summary>
        /// Each cancel condition gets this rule's path plus "/C:" and its key, so path "root" and
        /// key 3 give "root/C:3"; every value must be a MacroCondition or the cast throws.
        /// </summary>
        override public void ResetPaths(string path)
        {
            Path = path;

            foreach (KeyValuePair<UInt16, Object> pair in CancelConditions)
            {
                ((MacroCondition)pair.Value).ResetPaths(path + "/C:" + pair.Key.ToString());
            }
        }

        /// <summary>
        /// Deep copy: each cancel condition and the action are cloned, so Action must be a non-null
        /// Action or the cast and Clone call fail.
        /// </summary>
        override public object Clone()
        {
            MacroActionRule clone = new MacroActionRule();
            
            clone.Path = (String)Path.Clone();
            clone.MaxLifeTime = new TimeSpan(MaxLifeTime.Ticks);
            
            foreach (KeyValuePair<UInt16, Object> pair in CancelConditions)
            {
                clone.CancelConditions.Add(pair.Key, ((MacroCondition)pair.Value).Clone());
            }

            clone.Action = ((Action)Action).Clone();
            
            return clone;
        }

        /// <summary>
        /// Steps follow the order of DumpDataToXml; the reader must sit on the CancelConditions
        /// wrapper element when ReadXml runs.
        /// </summary>
        override public void TakeDataFromXml(System.Xml.XmlReader reader)
        {
            Path = reader.ReadElementString("Path");
            // TimeSpan.ToString writes the invariant "c" form that TimeSpan.Parse accepts, so 90
            // minutes is stored as "01:30:00" and reads back unchanged.
            MaxLifeTime = TimeSpan.Parse(reader.ReadElementString("Timeout"));
            ((VarietyDictionary<UInt16, Object, MacroConditionXmlAdapter>)CancelConditions).ReadXml(reader);
            XmlSerializer serializerAction = new XmlSerializer(typeof(ActionHolder));
            Action = ((ActionHolder)serializerAction.Deserialize(reader)).GetAction();
        }

        override public void DumpDataToXml(System.Xml.XmlWriter writer)
        {
            writer.WriteElementString("Path", Path);
            writer.WriteElementString("Timeout", MaxLifeTime.ToString());
            writer.WriteStartElement("CancelConditions");
            ((VarietyDictionary<UInt16, Object, MacroConditionXmlAdapter>)CancelConditions).WriteXml(writer);
            writer.WriteEndElement();
            XmlSerializer serializerAction = new XmlSerializer(typeof(ActionHolder));
            serializerAction.Serialize(writer, new ActionHolder((Action)Action));
        }

        /// <summary>
        /// A null or non-Action action on either side gives false, so two rules without actions
        /// never compare equal; otherwise path, lifetime, action and cancel conditions must all
        /// match.
        /// </summary>
        override public bool Equals(MacroRule other)
        {
            MacroActionRule aRule = other as MacroActionRule;
            if (aRule == null) { return false; }

            Action act1 = aRule.Action as Action;
            Action act2 = Action as Action;
            if (act1 == null || act2 == null) { return false; }

            return (Path == aRule.Path)
                && MaxLifeTime.Equals(aRule.MaxLifeTime)
                && act2.Equals(act1)
                && ((VarietyDictionary<UInt16, Object, MacroConditionXmlAdapter>)CancelConditions).Equals(
                ((VarietyDictionary<UInt16, Object, MacroConditionXmlAdapter>)aRule.CancelConditions));
        }
    }
}
