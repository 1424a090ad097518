/*
 * Two macro condition types copy themselves, compare field by field and read or write their fields
 * as a flat run of XML elements, and three IValueXmlAdapter classes use these methods to serialize
 * macros, rules and conditions. The rule and condition adapters first write a "Type" element
 * holding an integer key looked up from the object's runtime type, then let the object write its
 * own fields. On reading they take that key, create the mapped type through its parameterless
 * constructor and let it read its fields back. Each object's read order must match its write
 * order, and each type mapping must stay the same in both of an adapter's dictionaries.
 */
using System;
using garvito.ru.InfraServer.LicenseService_package;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using Drarerex.Ngp.BusinessLayer.Mm;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class StatisticsCondition : MacroCondition, IStatisticsCondition
    {
        public String Point { get; set; }
        public String Item { get; set; }
        public double Value { get; set; }
        public double Delta { get; set; }
        public Statistics.Trend Trend { get; set; }

        /// <summary>
        /// Empty strings, zeros and UNDEFINED give an instance built by Activator.CreateInstance
        /// non-null strings before TakeDataFromXml fills it in.
        /// </summary>
        public StatisticsCondition()
        {
            Point = "";
            Item = "";
            Value = 0;
            Delta = 0;
            Trend = Statistics.Trend.UNDEFINED;
        }

        /// <summary>
        /// cond.Point must not be null, or the Clone call throws NullReferenceException; strings
        /// are immutable, so cloning Point and assigning Item both leave a shared, unchangeable
        /// value.
        /// </summary>
        public StatisticsCondition(IStatisticsCondition cond) : base(cond)
        {
            Point = (String)cond.Point.Clone();
            Item = cond.Item;
            Value = cond.Value;
            Delta = cond.Delta;
            Trend = cond.Trend;
        }

        public override object Clone()
        {
            return new StatisticsCondition(this);
        }

        /// <summary>
        /// ReadElementString(name) throws XmlException when the next element has another name, so
        /// the order Path, Point, Item, Value, Delta, Trend must match DumpDataToXml exactly.
        /// </summary>
        public override void TakeDataFromXml(System.Xml.XmlReader reader)
        {
            Path = reader.ReadElementString("Path");
            Point = reader.ReadElementString("Point");
            Item = reader.ReadElementString("Item");
            Value = System.Convert.ToDouble(reader.ReadElementString("Value"));
            Delta = System.Convert.ToDouble(reader.ReadElementString("Delta"));
            // Trend is written as an Int32 string but parsed with ToInt16, so any stored number
            // outside the Int16 range throws OverflowException here; for example "2" reads back as
            // enum value 2.
            Trend = (Statistics.Trend)System.Convert.ToInt16(reader.ReadElementString("Trend"));
        }

        public override void DumpDataToXml(System.Xml.XmlWriter writer)
        {
            writer.WriteElementString("Path", Path);
            writer.WriteElementString("Point", Point);
            writer.WriteElementString("Item", Item);
            writer.WriteElementString("Value", Value.ToString());
            writer.WriteElementString("Delta", Delta.ToString());
            writer.WriteElementString("Trend", ((Int32)Trend).ToString());
        }

        /// <summary>
        /// Only a StatisticsCondition (or subclass) can match; Value and Delta are compared with
        /// ==, so a NaN in either makes the two conditions unequal even to a copy.
        /// </summary>
        public override bool Equals(MacroCondition other)
        {
            StatisticsCondition scond = other as StatisticsCondition;
            if (scond == null) { return false; }

            return Path == scond.Path &&
                   Point == scond.Point &&
                   Item == scond.Item &&
                   Value == scond.Value &&
                   Delta == scond.Delta &&
                   Trend == scond.Trend;
        }
    }

    public class LicenseServerCondition : MacroCondition, ILicenseServerCondition
    {
        public String Node { get; set; }
        public LS_Status Status { get; set; }

        public LicenseServerCondition()
        {
            Node = "";
            Status = LS_Status.UNDEFINED;
        }

        public LicenseServerCondition(ILicenseServerCondition cond) : base(cond)
        {
            Node = (String)cond.Node.Clone();
            Status = cond.Status;
        }

        public override object Clone()
        {
            return new LicenseServerCondition(this);
        }

        /// <summary>
        /// Element order Path, Node, Status must match DumpDataToXml; Status goes through Int16
        /// parsing like Trend above.
        /// </summary>
        public override void TakeDataFromXml(System.Xml.XmlReader reader)
        {
            Path = reader.ReadElementString("Path");
            Node = reader.ReadElementString("Node");
            Status = (LS_Status)System.Convert.ToInt16(reader.ReadElementString("Status"));
        }

        public override void DumpDataToXml(System.Xml.XmlWriter writer)
        {
            writer.WriteElementString("Path", Path);
            writer.WriteElementString("Node", Node);
            writer.WriteElementString("Status", ((Int32)Status).ToString());
        }

        /// <summary>
        /// Any other condition type, or null, gives false before the fields are compared.
        /// </summary>
        public override bool Equals(MacroCondition other)
        {
            LicenseServerCondition lsCond = other as LicenseServerCondition;
            if (lsCond == null) { return false; }

            return Path == lsCond.Path &&
                   Node == lsCond.Node &&
                   Status == lsCond.Status;
        }
    }
    #region Adapters

    /// <summary>
    /// Macros need no type key because only Macro is handled; Serialize throws InvalidCastException
    /// for anything else.
    /// </summary>
    public class MacroXmlAdapter : IValueXmlAdapter
    {
        public void Serialize(XmlWriter writer, object data)
        {
            Macro macro = (Macro)data;
            macro.DumpDataToXml(writer);
        }

        public object Deserialize(XmlReader reader)
        {
            Macro macro = new Macro();
            macro.TakeDataFromXml(reader);
            return macro;
        }

        /// <summary>
        /// Null or non-Macro arguments give false, so two nulls are reported as different.
        /// </summary>
        public bool IsEquals(object lhs, object rhs)
        {
            Macro macro1 = lhs as Macro;
            Macro macro2 = rhs as Macro;
            if (macro1 == null || macro2 == null) { return false; }

            return macro1.Equals(macro2);
        }
    }

    public class MacroRuleXmlAdapter : IValueXmlAdapter
    {
        /// <summary>
        /// Looked up by exact runtime type, so a subclass of a listed rule is not found and
        /// Serialize throws KeyNotFoundException.
        /// </summary>
        private Dictionary<Type, EMacroRuleType> TypeToKey = new Dictionary<Type, EMacroRuleType>()
        {
             { typeof(MacroWaitRule),  EMacroRuleType.WAITING },
             { typeof(MacroActionRule),  EMacroRuleType.ACTION },
             { typeof(MacroAfterPreviousRule),  EMacroRuleType.AFTER },
             { typeof(MacroTimeoutRule), EMacroRuleType.TIMEOUT },
             { typeof(MacroCheckRule), EMacroRuleType.CHECK },
             { typeof(MacroAbortRule), EMacroRuleType.ABORT }
        };

        /// <summary>
        /// Inverse of TypeToKey; both dictionaries must list the same pairs or a rule written here
        /// cannot be read back.
        /// </summary>
        private Dictionary<EMacroRuleType, Type> KeyToType = new Dictionary<EMacroRuleType, Type>()
        {
            { EMacroRuleType.WAITING,  typeof(MacroWaitRule) },
            { EMacroRuleType.ACTION ,  typeof(MacroActionRule)},
            { EMacroRuleType.AFTER  ,  typeof(MacroAfterPreviousRule)},
            { EMacroRuleType.TIMEOUT,  typeof(MacroTimeoutRule) },
            { EMacroRuleType.CHECK,  typeof(MacroCheckRule) },
            { EMacroRuleType.ABORT,  typeof(MacroAbortRule) }
        };

        public void Serialize(XmlWriter writer, object data)
        {
            MacroRule rule = (MacroRule)data;
            // The key comes first, before the rule's own elements; a MacroCheckRule, for example,
            // writes the integer of CHECK as "Type" and then its Path and fields.
            writer.WriteElementString("Type", ((int)TypeToKey[data.GetType()]).ToString());
            rule.DumpDataToXml(writer);
        }

        public object Deserialize(XmlReader reader)
        {
            // An integer absent from KeyToType throws KeyNotFoundException, and the mapped type
            // needs a public parameterless constructor for Activator.CreateInstance.
            MacroRule rule = (MacroRule)Activator.CreateInstance(KeyToType[(EMacroRuleType)Convert.ToInt32(reader.ReadElementString("Type"))]);
            rule.TakeDataFromXml(reader);
            return rule;
        }

        /// <summary>
        /// Null or non-rule arguments give false; otherwise the rules' own Equals decides.
        /// </summary>
        public bool IsEquals(object lhs, object rhs)
        {
            MacroRule rule1 = lhs as MacroRule;
            MacroRule rule2 = rhs as MacroRule;
            if (rule1 == null || rule2 == null) { return false; }

            return rule1.Equals(rule2);
        }
    }

    public class MacroConditionXmlAdapter : IValueXmlAdapter
    {
        /// <summary>
        /// Only the fifteen condition types listed here can be written by this adapter; any other
        /// runtime type throws KeyNotFoundException in Serialize.
        /// </summary>
        Dictionary<Type, garvito.ru.ORM.MacroInitiatorType> TypeToKey =
                    new Dictionary<Type, garvito.ru.ORM.MacroInitiatorType>()
        {
            { typeof(TimezoneMacroCondition),  garvito.ru.ORM.MacroInitiatorType.TIMEZONE_EXPIRE },
             { typeof(DetectorMacroCondition),   garvito.ru.ORM.MacroInitiatorType.MOTION },
             { typeof(AlertMacroCondition),  garvito.ru.ORM.MacroInitiatorType.ALERT },
             { typeof(DeviceMacroCondition), garvito.ru.ORM.MacroInitiatorType.DEVICE_STATE },
             { typeof(PtzMacroCondition),   garvito.ru.ORM.MacroInitiatorType.PTZ_STATE },
             { typeof(WriteMacroCondition),   garvito.ru.ORM.MacroInitiatorType.RECORD },
             { typeof(RelayMacroCondition),  garvito.ru.ORM.MacroInitiatorType.RELAY },
             { typeof(AuditMacroCondition),  garvito.ru.ORM.MacroInitiatorType.AUDIT },
             { typeof(VolumeHealthCondition),  garvito.ru.ORM.MacroInitiatorType.VOLUME_STATE },
             { typeof(TextEventCondition),  garvito.ru.ORM.MacroInitiatorType.TEXT_EVENT},
             { typeof(ServerStateCondition),  garvito.ru.ORM.MacroInitiatorType.SERVER_STATE},
             { typeof(ArmStateCondition),  garvito.ru.ORM.MacroInitiatorType.ARM_STATE},
             { typeof(FaceMacroCondition),  garvito.ru.ORM.MacroInitiatorType.FACE},
             { typeof(PlateMacroCondition),  garvito.ru.ORM.MacroInitiatorType.PLATE},
             { typeof(StatisticsCondition),  garvito.ru.ORM.MacroInitiatorType.STATISTICS}
        };

        /// <summary>
        /// Must mirror TypeToKey pair for pair so that Deserialize recreates the same type
        /// Serialize tagged.
        /// </summary>
        Dictionary<garvito.ru.ORM.MacroInitiatorType, Type> KeyToType =
                    new Dictionary<garvito.ru.ORM.MacroInitiatorType, Type>()
        {
            { garvito.ru.ORM.MacroInitiatorType.TIMEZONE_EXPIRE,  typeof(TimezoneMacroCondition) },
             { garvito.ru.ORM.MacroInitiatorType.MOTION ,  typeof(DetectorMacroCondition)},
             { garvito.ru.ORM.MacroInitiatorType.ALERT  ,  typeof(AlertMacroCondition)},
             { garvito.ru.ORM.MacroInitiatorType.DEVICE_STATE,  typeof(DeviceMacroCondition) },
             { garvito.ru.ORM.MacroInitiatorType.PTZ_STATE,  typeof(PtzMacroCondition) },
             { garvito.ru.ORM.MacroInitiatorType.RECORD,  typeof(WriteMacroCondition) },
             { garvito.ru.ORM.MacroInitiatorType.RELAY,  typeof(RelayMacroCondition) },
             { garvito.ru.ORM.MacroInitiatorType.AUDIT,  typeof(AuditMacroCondition) },
             { garvito.ru.ORM.MacroInitiatorType.VOLUME_STATE,  typeof(VolumeHealthCondition) },
             { garvito.ru.ORM.MacroInitiatorType.TEXT_EVENT,  typeof(TextEventCondition) },
             { garvito.ru.ORM.MacroInitiatorType.SERVER_STATE,  typeof(ServerStateCondition) },
             { garvito.ru.ORM.MacroInitiatorType.ARM_STATE,  typeof(ArmStateCondition) },
             { garvito.ru.ORM.MacroInitiatorType.FACE,  typeof(FaceMacroCondition) },
             { garvito.ru.ORM.MacroInitiatorType.PLATE,  typeof(PlateMacroCondition) },
             { garvito.ru.ORM.MacroInitiatorType.STATISTICS,  typeof(StatisticsCondition)}
        };

        public void Serialize(XmlWriter writer, object data)
        {
            MacroCondition condition = (MacroCondition)data;
            // Written before the condition's own elements, which Deserialize relies on to know
            // what to create.
            writer.WriteElementString("Type", ((int)TypeToKey[data.GetType()]).ToString());
            condition.DumpDataToXml(writer);
        }

        public object Deserialize(XmlReader reader)
        {
            // The cast from int to the enum does not check the value; an unlisted value fails only
            // at the dictionary lookup.
            MacroCondition condition = (MacroCondition)Activator.CreateInstance(KeyToType[(garvito.ru.ORM.MacroInitiatorType)Convert.ToInt32(reader.ReadElementString("Type"))]);
            condition.TakeDataFromXml(reader);
            return condition;
        }

        public bool IsEquals(object lhs, object rhs)
        {
            MacroCondition cond1 = lhs as MacroCondition;
            MacroCondition cond2 = rhs as MacroCondition;
            if (cond1 == null || cond2 == null) { return false; }

            return cond1.Equals(cond2);
        }
    }
    #endregion
}
