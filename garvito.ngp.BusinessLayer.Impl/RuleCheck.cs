/*
 * Base class for macro checks, plus static helpers that turn interface objects into concrete
 * checks and write or read them as a Check element. Serialize writes a numeric Type child and then
 * lets the check write its own data. Deserialize reads Type, creates the matching class and lets
 * it read its data, so both sides must agree on the codes in MacroCheckType.
 */
using System;
using garvito.ngp.BusinessLayer.RuleAction;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Проверка для макросов.
    /// 
    /// Реализует фабрику для получения объекта из IMacroCheck
    /// Реализует сериализоватор в @xml и десериализатор из @xml для объектов RuleCheck
    /// паттерн Фабрика
    /// </summary>
	public abstract class RuleCheck : IEquatable<RuleCheck>, ICloneable
	{
        /// <summary>
        /// Codes stored in the Type element; changing a value stops previously written XML from
        /// reading back as the same check.
        /// </summary>
        private enum MacroCheckType
        { 
            CHECK_RECORD = 0,
            CHECK_RECORD_SAFETY = 1,
            CHECK_ARM_STATE = 2
        };

        public static RuleCheck Convert(Object obj)
        {
            // IRecordSafetyCheck is tested before IRecordCheck because it is also an IRecordCheck.
            // In the other order, safety checks would become plain record checks.
            if (obj is IRecordSafetyCheck)
                return new RecordSafetyCheck(obj as IRecordSafetyCheck);
            else if (obj is IRecordCheck)
                return new RecordCheck(obj as IRecordCheck);
            else if (obj is IArmStateCheck)
                return new ArmStateCheck(obj as IArmStateCheck);
            else
                throw new ArgumentException("Invalid 'obj' argument.");
        }

        public static void Serialize(System.Xml.XmlWriter writer, Object obj)
        {
            RuleCheck check = obj as RuleCheck;
            if(check != null)
            {
              writer.WriteStartElement("Check");
                // Same ordering reason: RecordSafetyCheck derives from RecordCheck, so it must be
                // matched first to get Type 1 instead of 0.
                if (check is RecordSafetyCheck)
                    writer.WriteElementString("Type", ((int)MacroCheckType.CHECK_RECORD_SAFETY).ToString());
                else if (check is RecordCheck)
                    writer.WriteElementString("Type", ((int)MacroCheckType.CHECK_RECORD).ToString());
                else if (check is ArmStateCheck)
                    writer.WriteElementString("Type", ((int)MacroCheckType.CHECK_ARM_STATE).ToString());
                check.DumpDataToXml(writer);
              writer.WriteEndElement();
                return;
            }

            throw new ArgumentException("Invalid 'obj' argument.");
        }

        public static Object Deserialize(System.Xml.XmlReader reader)
        {
            RuleCheck obj = null;
            bool isEmpty = reader.IsEmptyElement;
            // An empty element yields null without being consumed.
            if (isEmpty)
                return obj;
            reader.ReadStartElement();
            // For example, Type 2 creates an ArmStateCheck, which then reads its Camera element.
            MacroCheckType type = (MacroCheckType)System.Convert.ToInt32(reader.ReadElementString("Type"));
            switch (type)
            {
                case MacroCheckType.CHECK_RECORD:
                    obj = new RecordCheck();
                    obj.TakeDataFromXml(reader);
                    break;
                case MacroCheckType.CHECK_RECORD_SAFETY:
                    obj = new RecordSafetyCheck();
                    obj.TakeDataFromXml(reader);
                    break;
                case MacroCheckType.CHECK_ARM_STATE:
                    obj = new ArmStateCheck();
                    obj.TakeDataFromXml(reader);
                    break;
            }

            reader.ReadEndElement();
            return obj;
        }

        public abstract bool Equals(RuleCheck other);
        public abstract object Clone();
        public abstract void TakeDataFromXml(System.Xml.XmlReader reader);
        public abstract void DumpDataToXml(System.Xml.XmlWriter writer);
	}
}
