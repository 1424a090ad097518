/*
 * Holds a macro: an id, a name, a mode and two keyed collections, trigger conditions and event
 * rules, stored in VarietyDictionary instances that handle their XML form. Copying from any IMacro
 * converts each entry through MacroCondition.Convert or MacroRule.Convert. The static helpers make
 * such a copy first, so they work on plain interface objects. Before searching or writing XML, the
 * macro gives each entry a path built from its key, such as "/C:3" for condition 3.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class Macro
        : IMacro
        , IEquatable<Macro>
    {
        /// <summary>
        /// Starts with a fresh Guid, an enabled default MacroMode and empty collections.
        /// </summary>
        public Macro()
        {
            Id = Guid.NewGuid();
            Name = "";
            Mode = new MacroMode();
            Conditions = new VarietyDictionary<UInt16, object, MacroConditionXmlAdapter>();
            EventRules = new VarietyDictionary<UInt16, object, MacroRuleXmlAdapter>();
        }

        /// <summary>
        /// Deep copy of any IMacro; paths are set at the end so the copied entries carry paths that
        /// match their keys.
        /// </summary>
        public Macro(IMacro macro)
        {
            Id = macro.Id;
            Name = (string)macro.Name.Clone();
            Mode = CopyMacroMode(macro.Mode);

            Conditions = new VarietyDictionary<UInt16, object, MacroConditionXmlAdapter>();
            EventRules = new VarietyDictionary<UInt16, object, MacroRuleXmlAdapter>();

            foreach (KeyValuePair<UInt16, object> pair in macro.Conditions)
            {
                Conditions.Add(pair.Key, MacroCondition.Convert(pair.Value));
            }
            foreach (KeyValuePair<UInt16, object> pair in macro.EventRules)
            {
                EventRules.Add(pair.Key, MacroRule.Convert(pair.Value));
            }

            ResetPaths();
        }

        #region IMacro

        public Guid Id
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public IMacroMode Mode
        {
            get;
            set;
        }

        public IDictionary<UInt16, object> Conditions
        {
            get;
            set;
        }

        public IDictionary<UInt16, object> EventRules
        {
            get;
            set;
        }

        /// <summary>
        /// Paths are rebuilt first, so a search sees keys that were added or changed since the last
        /// reset.
        /// </summary>
        public object FindNode(string path)
        {
            ResetPaths();
            MacroNodeSearcher searcher = new MacroNodeSearcher(this);
            return searcher.FindNode(path);
        }

        /// <summary>
        /// Collects actions of type T from action rules directly, and from the rules nested inside
        /// wait and after-previous rules; other rule kinds contribute nothing.
        /// </summary>
        public IList<T> FindActions<T>()
        {
            List<T> actions = new List<T>();

            foreach (var rule in EventRules.Values)
            {
                if ((rule is MacroActionRule) && ((MacroActionRule)rule).Action is T)
                {
                    actions.Add((T)((MacroActionRule)rule).Action);
                }
                else if (rule is MacroWaitRule)
                {
                    actions.AddRange(((MacroWaitRule)rule).FindActions<T>());
                }
                else if (rule is MacroAfterPreviousRule)
                {
                    actions.AddRange(((MacroAfterPreviousRule)rule).FindActions<T>());
                }
            }

            return actions;
        }

        static public IList<T> FindActions<T>(IMacro macro)
        {
            Macro m = new Macro(macro);
            return m.FindActions<T>();
        }
        #endregion

        #region IEquatable

        /// <summary>
        /// Each condition and rule is cloned, so the copy shares no entries; values must be
        /// MacroCondition and MacroRule, or the casts throw.
        /// </summary>
        public object Clone()
        {
            Macro result = new Macro();
            result.Id = Id;
            result.Name = (string)Name.Clone();
            result.Mode = CopyMacroMode(Mode);

            foreach(KeyValuePair<UInt16, object> pair in Conditions)
            {
                result.Conditions.Add(pair.Key, ((MacroCondition)pair.Value).Clone());
            }
            foreach (KeyValuePair<UInt16, object> pair in EventRules)
            {
                result.EventRules.Add(pair.Key, ((MacroRule)pair.Value).Clone());
            }

            return result;
        }

        #endregion

        #region XmlSerializable

        /// <summary>
        /// Writes Id, Name, Mode, TriggerConditions and EventRules in this order, which is the
        /// order TakeDataFromXml reads back. The casts require both collections to still be
        /// VarietyDictionary instances.
        /// </summary>
        public void DumpDataToXml(XmlWriter writer)
        {
            ResetPaths();

            writer.WriteElementString("Id", Id.ToString());
            writer.WriteElementString("Name", Name);

            writer.WriteStartElement("Mode");
            MacroMode.Serialize(writer, (MacroMode)Mode);
            writer.WriteEndElement();

            writer.WriteStartElement("TriggerConditions");
            ((VarietyDictionary<UInt16, object, MacroConditionXmlAdapter>)Conditions).WriteXml(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("EventRules");
            ((VarietyDictionary<UInt16, object, MacroRuleXmlAdapter>)EventRules).WriteXml(writer);
            writer.WriteEndElement();
        }

        public void TakeDataFromXml(XmlReader reader)
        {
            Id = Guid.Parse(reader.ReadElementString("Id"));
            Name = reader.ReadElementString("Name");
            Mode = MacroMode.Deserialize(reader);
            ((VarietyDictionary<UInt16, object, MacroConditionXmlAdapter>)Conditions).ReadXml(reader);
            ((VarietyDictionary<UInt16, object, MacroRuleXmlAdapter>)EventRules).ReadXml(reader);
        }

        #endregion

        /// <summary>
        /// Wraps both sides in Macro copies, so any IMacro implementations can be compared through
        /// Equals.
        /// </summary>
        static public bool AreEqual(IMacro lhs, IMacro rhs)
        {
            Macro leftMacro = new Macro(lhs);
            Macro rightMacro = new Macro(rhs);
            return leftMacro.Equals(rightMacro);
        }

        /// <summary>
        /// Mode equality in MacroMode requires the same concrete mode type, so identical fields in
        /// different mode classes compare as unequal.
        /// </summary>
        public bool Equals(Macro other)
        {
            if (Name != other.Name)
            {
                return false;
            }

            return Id.Equals(other.Id) &&
                    Name == other.Name &&
                    ((MacroMode)Mode).Equals(other.Mode) &&
                    ((VarietyDictionary<UInt16, object, MacroConditionXmlAdapter>)Conditions).Equals((VarietyDictionary<UInt16, object, MacroConditionXmlAdapter>)other.Conditions) &&
                    ((VarietyDictionary<UInt16, object, MacroRuleXmlAdapter>)EventRules).Equals((VarietyDictionary<UInt16, object, MacroRuleXmlAdapter>)other.EventRules);
        }

        /// <summary>
        /// Checks the interfaces in this order; a mode that matches none becomes a plain MacroMode
        /// holding only Enable, UserRole and IsAddToMenu.
        /// </summary>
        static public IMacroMode CopyMacroMode(IMacroMode mode)
        {
            if (mode is ITimezoneMacroMode)
            {
                return new TimezoneMacroMode((ITimezoneMacroMode)mode);
            }
            else if (mode is IAutoruleMacroMode)
            {
                return new AutoruleMacroMode((IAutoruleMacroMode)mode);
            }
            else if (mode is IContinuousMacroMode)
            {
                return new ContinuousMacroMode((IContinuousMacroMode)mode);
            }
            else
            {
                return new MacroMode(mode);
            }
        }

        /// <summary>
        /// Key 3 in Conditions gets the path "/C:3"; key 3 in EventRules gets "/E:3".
        /// </summary>
        private void ResetPaths()
        {
            foreach (var pair in Conditions)
            {
                ((MacroCondition)pair.Value).ResetPaths("/C:" + pair.Key.ToString());
            }

            foreach (var pair in EventRules)
            {
                ((MacroRule)pair.Value).ResetPaths("/E:" + pair.Key.ToString());
            }
        }
    }
}
