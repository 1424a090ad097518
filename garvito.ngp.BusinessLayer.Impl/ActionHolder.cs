/*
 * Wraps one rule Action so it can be written to and read from XML under an Action root element,
 * picking the concrete class from a table keyed by RuleActionType. WriteXml emits the action's
 * type code first, then each public non-ignored field and each read-write non-ignored property as
 * a child element. ReadXml reads that code, creates the mapped class and matches each following
 * child back to a field or property by reflection. Both directions name a member by its XmlElement
 * ElementName when present, otherwise by the member name, so a written action reads back into the
 * same members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using garvito.ngp.Common.Logging;
using garvito.ru.ORM;

namespace garvito.ngp.BusinessLayer.Impl
{
  [XmlRoot("Action")]
  public class ActionHolder : IXmlSerializable
  {
    /// <summary>
    /// Wrapped action; null after the parameterless constructor until ReadXml fills it, and
    /// WriteXml needs it set.
    /// </summary>
    private Action Impl;

    [XmlIgnore]
    private static readonly Dictionary<RuleActionType, Type> ImplMap;
    
    /// <summary>
    /// Fills the type table once per process. ReadXml can only restore actions whose RuleActionType
    /// is registered here, and each key appears once because Dictionary.Add throws on a duplicate.
    /// </summary>
    static ActionHolder()
    {
      var dict = new Dictionary<RuleActionType, Type>();
      dict.Add(RuleActionType.ACTION_RECORD_MMS, typeof(RecordMultimediaAction));

      dict.Add(RuleActionType.ACTION_GENERATE_ALERT, typeof(GenerateAlertAction));
      dict.Add(RuleActionType.ACTION_CLOSE_ALERT, typeof(CloseAlertAction));

      dict.Add(RuleActionType.ACTION_SWITCH_RELAY, typeof(SwitchRelayAction));

      dict.Add(RuleActionType.ACTION_SEND_EMAIL, typeof(SendEmailAction));
      dict.Add(RuleActionType.ACTION_SEND_SMS, typeof(SendSMSAction));

      dict.Add(RuleActionType.ACTION_RING_TO_ADMIN, typeof(AudioNotificationAction));

      dict.Add(RuleActionType.ACTION_GOTO_PTZ_PRESET, typeof(GotoPTZPresetAction));

      dict.Add(RuleActionType.ACTION_SHOW_MMS_IMAGE, typeof(GuiAction));

      dict.Add(RuleActionType.ACTION_MM_EXPORTER, typeof(MMExportAction));

      dict.Add(RuleActionType.ACTION_CHANGE_ARM_STATE, typeof(ArmStateAction));

      dict.Add(RuleActionType.ACTION_RING_DEVICE, typeof(SinkAudioNotificationAction));
      
      dict.Add(RuleActionType.ACTION_CONDITION, typeof(GroupAction));
      
      dict.Add(RuleActionType.ACTION_SERVER, typeof(ServerAction));
      
      dict.Add(RuleActionType.ACTION_REPLICATION, typeof(ReplicationAction));

      dict.Add(RuleActionType.ACTION_CHANGE_SYSTEM_ELEMENT_STATUS, typeof(ServiceStateAction));

      dict.Add(RuleActionType.ACTION_CONFIGURE, typeof(ConfigureAction));

      dict.Add(RuleActionType.ACTION_INVOKE_MACRO, typeof(InvokeMacroAction));

      dict.Add(RuleActionType.ACTION_WEB_QUERY, typeof(WebQueryAction));

      dict.Add(RuleActionType.ACTION_PUSH_EVENT, typeof(PushEventAction));

      dict.Add(RuleActionType.ACTION_ACFA_PERFORM, typeof(AcfaPerformAction));

      dict.Add(RuleActionType.ACTION_COUNTER, typeof(CounterAction));

      ImplMap = dict;
    }

    public ActionHolder()
    { }
    
    public ActionHolder(Action impl)
    {
      Impl = impl;
    }

    public Action GetAction()
    {
      return Impl;
    }

    XmlSchema IXmlSerializable.GetSchema()
    {
      return null;
    }


    /// <summary>
    /// Resolves an element name to a public property of the concrete action type. A property
    /// matches by its own name when it is readable, writable and not XmlIgnore, or by the
    /// ElementName of its first XmlElement attribute. For CounterAction, Operation is XmlIgnore and
    /// is passed over, while XmlOperation carries ElementName Operation and is returned for an
    /// Operation element. Returns null when nothing matches.
    /// </summary>
    private PropertyInfo FindXmlProperty(String name, Type type)
    {
      PropertyInfo[] targetProps = type.GetProperties();
      foreach(PropertyInfo prop in targetProps)
      {
        object[] xmlIgnores = prop.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
        if (prop.CanRead && prop.CanWrite && xmlIgnores.Length == 0 && prop.Name == name)
          return prop;

        object[] elements = prop.GetCustomAttributes(typeof(XmlElementAttribute), true);
        if (elements != null && elements.Length > 0)
        {
          XmlElementAttribute xmlElement = (XmlElementAttribute)elements[0];
          if (name == xmlElement.ElementName)
            return prop;
        }
      }
      
      return null;
    }

    /// <summary>
    /// Same lookup over public fields: a field matches by its name unless it is XmlIgnore, or by
    /// its XmlElement ElementName. Returns null when no field matches.
    /// </summary>
    private FieldInfo FindXmlField(String name, Type type)
    {
      FieldInfo[] targetFields = type.GetFields();
      foreach(FieldInfo field in targetFields)
      {
        object[] xmlIgnores = field.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
        if (field.IsPublic && xmlIgnores.Length == 0 && field.Name == name)
          return field;

        object[] xmlelements = field.GetCustomAttributes(typeof(XmlElementAttribute), true);
        if (xmlelements != null && xmlelements.Length > 0)
        {
          XmlElementAttribute xmlElement = (XmlElementAttribute)xmlelements[0];
          if (name == xmlElement.ElementName)
            return field;
        }
      }
      
      return null;
    }


    /// <summary>
    /// Expects the reader on the Action start element. An empty element is consumed and leaves Impl
    /// null. Otherwise the first child must be ActionType. Each later child is looked up as a field
    /// first, then as a property, and deserialized into it. Unknown children are logged and
    /// skipped, so extra elements do not stop loading. Any exception is logged and rethrown.
    /// </summary>
    void IXmlSerializable.ReadXml(XmlReader reader)
    {
      try
      {
        if (reader.IsEmptyElement)
        {
          reader.Read();
          return;
        }

        // Moves from the Action start tag to its first child, which must be ActionType.
        reader.Read();
        // WriteXml writes the code as an int; here it is read back as an unsigned value before the
        // cast to the enum.
        RuleActionType actionType = (RuleActionType)Convert.ToUInt32(reader.ReadElementString("ActionType"));
        // A type code with no registered class aborts reading with an exception, which the catch
        // below logs.
        if (!ImplMap.ContainsKey(actionType))
          throw new ArgumentNullException();

        Type implType = ImplMap[actionType];
        // The mapped class needs a public parameterless constructor.
        Impl = (Action)Activator.CreateInstance(ImplMap[actionType]);
        // Loops while the next node is a child element. Each branch consumes its element, so the
        // loop ends at the Action end tag.
        while (reader.IsStartElement())
        {
          String elementName = reader.Name;
          FieldInfo field = null;
          PropertyInfo prop = null;

          if (null != (field = FindXmlField(reader.Name, implType)))
          {
            Object value = null;
            XmlSerializer ser = XmlSerializersStorage.Get(field.FieldType, elementName);
            // The serializer reads the whole child element and leaves the reader on the next
            // sibling.
            value = ser.Deserialize(reader);
            field.SetValue(Impl, value);
          }
          else if (null != (prop = FindXmlProperty(reader.Name, implType)))
          {
            Object value = null;
            XmlSerializer ser = XmlSerializersStorage.Get(prop.PropertyType, elementName);
            value = ser.Deserialize(reader);
            prop.SetValue(Impl, value, null);
          }
          else
          {
            Log.Warn("No field or property with name {0} in action {1}", reader.Name, actionType);
            // Skip consumes the unknown element together with its children so the loop can move
            // on.
            reader.Skip();
          }
        }
        // Consumes the closing Action tag so the caller's reader continues after this action.
        reader.ReadEndElement();
      }
      catch (Exception e)
      {
        Log.Error(e, "Error deserializing Action");
        throw;
      }
    }

    /// <summary>
    /// Writes the children of the Action element, which the caller has already opened. ActionType
    /// goes first because ReadXml reads it before anything else; public fields follow, then
    /// read-write properties, and any member marked XmlIgnore is skipped.
    /// </summary>
    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
      try
      {
        int ruleType = (int)Impl.ActionType();
        writer.WriteElementString("ActionType", ruleType.ToString());

        // Mapping an empty prefix to an empty namespace stops XmlSerializer from adding xsi and
        // xsd namespace declarations to every member element.
        XmlSerializerNamespaces xslNamespaces = new XmlSerializerNamespaces();
        xslNamespaces.Add("", "");
        // handle fields
        FieldInfo[] infos = Impl.GetType().GetFields();
        foreach(FieldInfo info in infos)
        {
          object[] xmlIgnores = info.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
          object[] elements = info.GetCustomAttributes(typeof(XmlElementAttribute), true);
          if (info.IsPublic && xmlIgnores.Length == 0)
          {
            // The element name is the member name unless an XmlElement attribute gives
            // ElementName, which matches the lookup in FindXmlField.
            String elementName = info.Name;
            if (elements.Length > 0)
            {
              XmlElementAttribute element = (XmlElementAttribute)elements[0];
              elementName = element.ElementName;
            }

            var ser = XmlSerializersStorage.Get(info.FieldType, elementName);
            ser.Serialize(writer, info.GetValue(Impl), xslNamespaces);
          }
        }

        // handle properties
        PropertyInfo[] props = Impl.GetType().GetProperties();
        foreach(PropertyInfo info in props)
        {
          object[] xmlIgnores = info.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
          object[] elements = info.GetCustomAttributes(typeof(XmlElementAttribute), true);
          // Read-only and write-only properties are not written, since ReadXml could not set them.
          // For example, CounterAction writes Counter, and XmlOperation under the name Operation,
          // but not the ignored Operation property.
          if (info.CanRead && info.CanWrite && xmlIgnores.Length == 0)
          {
            String elementName = info.Name;
            if (elements.Length > 0)
            {
              XmlElementAttribute element = (XmlElementAttribute)elements[0];
              elementName = element.ElementName;
            }

            var ser = XmlSerializersStorage.Get(info.PropertyType, elementName);
            ser.Serialize(writer, info.GetValue(Impl, null), xslNamespaces);
          }
        }
      }
      catch (Exception e)
      {
        Log.Error(e, "Error serializing Action {0}");
        throw;
      }
    }
  }
}
