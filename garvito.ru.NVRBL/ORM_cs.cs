/*
 * Declares the .NET side of CORBA IDL types for three modules, mapped with IIOP.NET attributes:
 * plain structs for events, images, lists and items, one discriminated union (DataValue) and
 * several user exceptions. In each struct, ExplicitSerializationOrderNr sets the order in which
 * fields are marshalled, and RepositoryID ties the type to its IDL name, so changing either alters
 * what peers expect on the wire. StringValue with WideChar(false) maps a string to an IDL string,
 * WideChar(true) maps it to a wstring, and IdlSequence marks an array as an IDL sequence. The
 * union and the exceptions also implement GetObjectData with a matching deserialization
 * constructor, and the two must use the same keys.
 */
using System;
using System.Runtime.InteropServices;
using omg.org.CORBA;
using Ch.Elca.Iiop.Idl;
using Ch.Elca.Iiop;
using System.Runtime.Serialization;

namespace garvito.ru.NVRBL
{

  /// <summary>
  /// Timezone event record whose six fields are marshalled in order 0 to 5, with Node last as a
  /// narrow string.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStruct()]
  [ExplicitSerializationOrdered()]
  [RepositoryID("IDL:garvito.ru/NVRBL/TimezonesEvent:1.0")]
  public struct TimezonesEvent : Ch.Elca.Iiop.Idl.IIdlEntity
  {

    [ExplicitSerializationOrderNr(0)]
    public garvito.ru.Notification.Guid Id;

    [ExplicitSerializationOrderNr(1)]
    public garvito.ru.Notification.Guid Zone;

    [ExplicitSerializationOrderNr(2)]
    public TimezonesBoundary Boundary;

    [ExplicitSerializationOrderNr(3)]
    public garvito.ru.Notification.DateTime Timestamp;

    [ExplicitSerializationOrderNr(4)]
    public garvito.ru.Notification.DateTime GeneratedAt;

    /// <summary>
    /// Marshalled as a narrow IDL string, unlike the wide strings used throughout the
    /// RealtimeRecognition module.
    /// </summary>
    [StringValue]
    [ExplicitSerializationOrderNr(5)]
    [WideChar(false)]
    public System.String Node;

    /// <summary>
    /// Copies each argument into the same-named field, with no checks, so null or default values
    /// pass through unchanged.
    /// </summary>
    public TimezonesEvent(garvito.ru.Notification.Guid Id, garvito.ru.Notification.Guid Zone, TimezonesBoundary Boundary, garvito.ru.Notification.DateTime Timestamp, garvito.ru.Notification.DateTime GeneratedAt, System.String Node)
    {
      this.Id = Id;
      this.Zone = Zone;
      this.Boundary = Boundary;
      this.Timestamp = Timestamp;
      this.GeneratedAt = GeneratedAt;
      this.Node = Node;
    }
  }

  /// <summary>
  /// Cleanup state record of a host name, a timestamp and a mode flag, marshalled in that order.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStruct()]
  [ExplicitSerializationOrdered()]
  [RepositoryID("IDL:garvito.ru/NVRBL/EventsCleanupState:1.0")]
  public struct EventsCleanupState : Ch.Elca.Iiop.Idl.IIdlEntity
  {

    [StringValue]
    [ExplicitSerializationOrderNr(0)]
    [WideChar(false)]
    public System.String Host;

    [ExplicitSerializationOrderNr(1)]
    public garvito.ru.Notification.DateTime Timestamp;

    [ExplicitSerializationOrderNr(2)]
    public System.Boolean AutomaticMode;

    public EventsCleanupState(System.String Host, garvito.ru.Notification.DateTime Timestamp, System.Boolean AutomaticMode)
    {
      this.Host = Host;
      this.Timestamp = Timestamp;
      this.AutomaticMode = AutomaticMode;
    }
  }
}

namespace garvito.ru.RealtimeRecognition
{

  /// <summary>
  /// Pairs an identifier with raw image bytes carried as an IDL sequence of octets.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStruct()]
  [ExplicitSerializationOrdered()]
  [RepositoryID("IDL:garvito.ru/RealtimeRecognition/Image:1.0")]
  public struct Image : Ch.Elca.Iiop.Idl.IIdlEntity
  {

    [ExplicitSerializationOrderNr(0)]
    public garvito.ru.Notification.Guid Id;

    [ExplicitSerializationOrderNr(1)]
    [IdlSequence(0)]
    public System.Byte[] Data;

    /// <summary>
    /// Stores the array reference, not a copy, so later changes to the caller's array are visible
    /// through Data.
    /// </summary>
    public Image(garvito.ru.Notification.Guid Id, System.Byte[] Data)
    {
      this.Id = Id;
      this.Data = Data;
    }
  }

  /// <summary>
  /// IDL union keyed by DataType: DT_ImageFace holds one Image, DT_ImageSeqFood an Image array,
  /// DT_Plate a wide string. Only the member that matches the current discriminator can be read. A
  /// default-constructed value is uninitialized, and every getter throws until a setter, SetDefault
  /// or deserialization has run.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlUnion()]
  [RepositoryID("IDL:garvito.ru/RealtimeRecognition/DataValue:1.0")]
  public struct DataValue : Ch.Elca.Iiop.Idl.IIdlEntity, ISerializable
  {
    /// <summary>
    /// False in a default struct; each setter, SetDefault and a serialized value with the flag set
    /// turn it on.
    /// </summary>
    bool m_initalized;
    /// <summary>
    /// Selects which of the three member fields is live; it has meaning only while m_initalized is
    /// true.
    /// </summary>
    DataType m_discriminator;
    Image m_ImageValue;
    [IdlSequence(0)]
    Image[] m_ImageSeqValue;
    [StringValue]
    [WideChar(true)]
    System.String m_WStringValue;

    public bool IsInitalized { get { return m_initalized; } }
    /// <summary>
    /// Cached type used by GetFieldForDiscriminator for its name-based field lookups.
    /// </summary>
    public static System.Type s_type = typeof(DataValue);

    #region Get-/Set-Methods

    public DataType Discriminator { get { return m_discriminator; } }
    /// <summary>
    /// Lists the three discriminator values that have a member; any other DataType value carries no
    /// data.
    /// </summary>
    private static System.Object[] GetCoveredDiscrValues()
    {
      return new System.Object[] { DataType.DT_ImageFace, DataType.DT_ImageSeqFood, DataType.DT_Plate };
    }

    public Image GetImageValue()
    {
      // The initialization check runs before the discriminator check, because a default struct's
      // discriminator is simply the enum's zero value.
      if (m_initalized != true)
        throw new BAD_OPERATION(34, CompletionStatus.Completed_MayBe);
      if (m_discriminator != DataType.DT_ImageFace)
        throw new BAD_OPERATION(34, CompletionStatus.Completed_MayBe);
      return m_ImageValue;
    }
    public void SetImageValue(Image val)
    {
      // Setting one member does not clear the others; a value left from an earlier setter stays in
      // its field but is unreachable, since getters check the discriminator and GetObjectData
      // writes only the active member.
      m_initalized = true;
      m_ImageValue = val;
      m_discriminator = DataType.DT_ImageFace;
    }

    [return: IdlSequence(0)]
    public Image[] GetImageSeqValue()
    {
      if (m_initalized != true)
        throw new BAD_OPERATION(34, CompletionStatus.Completed_MayBe);
      if (m_discriminator != DataType.DT_ImageSeqFood)
        throw new BAD_OPERATION(34, CompletionStatus.Completed_MayBe);
      return m_ImageSeqValue;
    }
    /// <summary>
    /// Stores the array reference as given, including null.
    /// </summary>
    public void SetImageSeqValue([IdlSequence(0)] Image[] val)
    {
      m_initalized = true;
      m_ImageSeqValue = val;
      m_discriminator = DataType.DT_ImageSeqFood;
    }

    [return: StringValue]
    [return: WideChar(true)]
    public System.String GetWStringValue()
    {
      if (m_initalized != true)
        throw new BAD_OPERATION(34, CompletionStatus.Completed_MayBe);
      if (m_discriminator != DataType.DT_Plate)
        throw new BAD_OPERATION(34, CompletionStatus.Completed_MayBe);
      return m_WStringValue;
    }
    public void SetWStringValue([WideChar(true)][StringValue]System.String val)
    {
      m_initalized = true;
      m_WStringValue = val;
      m_discriminator = DataType.DT_Plate;
    }

    /// <summary>
    /// Marks the union initialized with a discriminator that has no member, for example one outside
    /// the three covered values. Both fields are assigned before the check, so a call with a
    /// covered value still leaves the union initialized with that discriminator when it throws
    /// BAD_PARAM.
    /// </summary>
    public void SetDefault(DataType discrVal)
    {
      m_initalized = true;
      m_discriminator = discrVal;

      if ((m_discriminator == DataType.DT_ImageFace)

  || (m_discriminator == DataType.DT_ImageSeqFood)

  || (m_discriminator == DataType.DT_Plate))

      {
        throw new BAD_PARAM(34, CompletionStatus.Completed_MayBe);
      }

    }

    /// <summary>
    /// Maps each covered discriminator to the private field holding its value, looked up by name,
    /// so these strings must match the field declarations; any other discriminator yields null.
    /// </summary>
    private static System.Reflection.FieldInfo GetFieldForDiscriminator(DataType discrVal)
    {
      switch (discrVal)
      {
        case DataType.DT_ImageFace: return s_type.GetField("m_ImageValue", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        case DataType.DT_ImageSeqFood: return s_type.GetField("m_ImageSeqValue", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        case DataType.DT_Plate: return s_type.GetField("m_WStringValue", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        default: return null;
      }
    }

    /// <summary>
    /// Returns null because this union declares no default member.
    /// </summary>
    private static System.Reflection.FieldInfo GetDefaultField()
    {
      return null;
    }

    #endregion    

    #region Serialization-/Deserialization-Methods

    /// <summary>
    /// Writes the initialized flag and, only when it is set, the discriminator and the active
    /// member. For example, after SetWStringValue("A1") exactly three entries are written:
    /// m_initalized, m_discriminator and m_WStringValue. An uninitialized value writes only the
    /// flag.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("m_initalized", m_initalized, typeof(System.Boolean));
      if (m_initalized == true)
      {
        info.AddValue("m_discriminator", m_discriminator, typeof(DataType));
        // A discriminator outside the covered values writes no member entry, matching what
        // SetDefault allows.
        switch (m_discriminator)
        {
          case DataType.DT_ImageFace:
            info.AddValue("m_ImageValue", m_ImageValue, typeof(Image));
            break;

          case DataType.DT_ImageSeqFood:
            info.AddValue("m_ImageSeqValue", m_ImageSeqValue, typeof(Image[]));
            break;

          case DataType.DT_Plate:
            info.AddValue("m_WStringValue", m_WStringValue, typeof(System.String));
            break;

          default:
            break;
        }
      }
    }

    /// <summary>
    /// Mirrors GetObjectData key for key; reading a member key that was not written would fail, so
    /// both methods must change together.
    /// </summary>
    private DataValue(SerializationInfo info, StreamingContext context)
    {
      m_initalized = (System.Boolean)info.GetValue("m_initalized", typeof(System.Boolean));
      // When the flag is false, the discriminator and members keep their default values,
      // reproducing an uninitialized union.
      if (m_initalized == true)
      {
        m_discriminator = (DataType)info.GetValue("m_discriminator", typeof(DataType));
        switch (m_discriminator)
        {
          case DataType.DT_ImageFace:
            m_ImageValue = (Image)info.GetValue("m_ImageValue", typeof(Image));
            break;

          case DataType.DT_ImageSeqFood:
            m_ImageSeqValue = (Image[])info.GetValue("m_ImageSeqValue", typeof(Image[]));
            break;

          case DataType.DT_Plate:
            m_WStringValue = (System.String)info.GetValue("m_WStringValue", typeof(System.String));
            break;

          default:
            break;
        }
      }
    }
    #endregion
  }

  /// <summary>
  /// Item record carrying identifiers, wide-string text, a DataValue union and a jagged byte array,
  /// marshalled in order 0 to 7.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStruct()]
  [ExplicitSerializationOrdered()]
  [RepositoryID("IDL:garvito.ru/RealtimeRecognition/Item:1.0")]
  public struct Item : Ch.Elca.Iiop.Idl.IIdlEntity
  {

    [ExplicitSerializationOrderNr(0)]
    public garvito.ru.Notification.Guid Id;

    [ExplicitSerializationOrderNr(1)]
    [IdlSequence(0)]
    public garvito.ru.Notification.Guid[] ListIds;

    [ExplicitSerializationOrderNr(2)]
    [IdlSequence(0)]
    public garvito.ru.Notification.Guid[] ListRemoveIds;

    [StringValue]
    [ExplicitSerializationOrderNr(3)]
    [WideChar(true)]
    public System.String Name;

    [StringValue]
    [ExplicitSerializationOrderNr(4)]
    [WideChar(true)]
    public System.String Description;

    /// <summary>
    /// Nested union: a default Item holds an uninitialized DataValue whose getters throw.
    /// </summary>
    [ExplicitSerializationOrderNr(5)]
    public DataValue Data;

    /// <summary>
    /// The two IdlSequence attributes, numbered 0 and 1, mark both the outer array and each inner
    /// byte array as sequences, giving a sequence of octet sequences.
    /// </summary>
    [ExplicitSerializationOrderNr(6)]
    [IdlSequence(0)]
    [IdlSequence(1)]
    public System.Byte[][] DataVector;

    [StringValue]
    [ExplicitSerializationOrderNr(7)]
    [WideChar(true)]
    public System.String AnyValues;

    /// <summary>
    /// Assigns each field directly; arrays and the union are stored as passed, with no validation
    /// or copying of array contents.
    /// </summary>
    public Item(garvito.ru.Notification.Guid Id, garvito.ru.Notification.Guid[] ListIds, garvito.ru.Notification.Guid[] ListRemoveIds, System.String Name, System.String Description, DataValue Data, System.Byte[][] DataVector, System.String AnyValues)
    {
      this.Id = Id;
      this.ListIds = ListIds;
      this.ListRemoveIds = ListRemoveIds;
      this.Name = Name;
      this.Description = Description;
      this.Data = Data;
      this.DataVector = DataVector;
      this.AnyValues = AnyValues;
    }
  }

  /// <summary>
  /// List record pairing names and a score with the ids of items to add and to remove, plus a
  /// ListType value, marshalled in order 0 to 6.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStruct()]
  [ExplicitSerializationOrdered()]
  [RepositoryID("IDL:garvito.ru/RealtimeRecognition/List:1.0")]
  public struct List : Ch.Elca.Iiop.Idl.IIdlEntity
  {

    [ExplicitSerializationOrderNr(0)]
    public garvito.ru.Notification.Guid Id;

    [StringValue]
    [ExplicitSerializationOrderNr(1)]
    [WideChar(true)]
    public System.String Name;

    [StringValue]
    [ExplicitSerializationOrderNr(2)]
    [WideChar(true)]
    public System.String Description;

    [ExplicitSerializationOrderNr(3)]
    public System.Double Score;

    [ExplicitSerializationOrderNr(4)]
    [IdlSequence(0)]
    public garvito.ru.Notification.Guid[] ItemIds;

    [ExplicitSerializationOrderNr(5)]
    [IdlSequence(0)]
    public garvito.ru.Notification.Guid[] ItemIdsToRemove;

    [ExplicitSerializationOrderNr(6)]
    public ListType Type;

    public List(garvito.ru.Notification.Guid Id, System.String Name, System.String Description, System.Double Score, garvito.ru.Notification.Guid[] ItemIds, garvito.ru.Notification.Guid[] ItemIdsToRemove, ListType Type)
    {
      this.Id = Id;
      this.Name = Name;
      this.Description = Description;
      this.Score = Score;
      this.ItemIds = ItemIds;
      this.ItemIdsToRemove = ItemIdsToRemove;
      this.Type = Type;
    }
  }

  /// <summary>
  /// Result record holding two Guid sequences; the constructor stores both arrays as given.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStruct()]
  [ExplicitSerializationOrdered()]
  [RepositoryID("IDL:garvito.ru/RealtimeRecognition/ChangeListResult:1.0")]
  public struct ChangeListResult : Ch.Elca.Iiop.Idl.IIdlEntity
  {

    [IdlSequence(0)]
    [ExplicitSerializationOrderNr(0)]
    public garvito.ru.Notification.Guid[] Failed;

    [IdlSequence(0)]
    [ExplicitSerializationOrderNr(1)]
    public garvito.ru.Notification.Guid[] FailedToRemove;

    public ChangeListResult(garvito.ru.Notification.Guid[] Failed, garvito.ru.Notification.Guid[] FailedToRemove)
    {
      this.Failed = Failed;
      this.FailedToRemove = FailedToRemove;
    }
  }

  /// <summary>
  /// Result record holding two Guid sequences: FailedItems first, then FailedDataItems.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStruct()]
  [ExplicitSerializationOrdered()]
  [RepositoryID("IDL:garvito.ru/RealtimeRecognition/ChangeItemResult:1.0")]
  public struct ChangeItemResult : Ch.Elca.Iiop.Idl.IIdlEntity
  {

    [IdlSequence(0)]
    [ExplicitSerializationOrderNr(0)]
    public garvito.ru.Notification.Guid[] FailedItems;

    [IdlSequence(0)]
    [ExplicitSerializationOrderNr(1)]
    public garvito.ru.Notification.Guid[] FailedDataItems;

    public ChangeItemResult(garvito.ru.Notification.Guid[] FailedItems, garvito.ru.Notification.Guid[] FailedDataItems)
    {
      this.FailedItems = FailedItems;
      this.FailedDataItems = FailedDataItems;
    }
  }

  /// <summary>
  /// Pairs one item id with a sequence of image ids.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStruct()]
  [ExplicitSerializationOrdered()]
  [RepositoryID("IDL:garvito.ru/RealtimeRecognition/RequiredItem:1.0")]
  public struct RequiredItem : Ch.Elca.Iiop.Idl.IIdlEntity
  {

    [ExplicitSerializationOrderNr(0)]
    public garvito.ru.Notification.Guid ItemId;

    [ExplicitSerializationOrderNr(1)]
    [IdlSequence(0)]
    public garvito.ru.Notification.Guid[] ImageIds;

    public RequiredItem(garvito.ru.Notification.Guid ItemId, garvito.ru.Notification.Guid[] ImageIds)
    {
      this.ItemId = ItemId;
      this.ImageIds = ImageIds;
    }
  }
}

namespace garvito.ru.ORM
{

  /// <summary>
  /// User exception carrying one narrow-string message. Like the other exceptions below, it extends
  /// AbstractUserException and adds its field after the base data during serialization.
  /// </summary>
  [Serializable]
  [ExplicitSerializationOrdered()]
  [RepositoryID("IDL:garvito.ru/ORM/JsonEventInvalidJson:1.0")]
  public class JsonEventInvalidJson : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity
  {
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public System.String Message;
    /// <summary>
    /// The base call must come first so the inherited exception data is stored before this type's
    /// own entry.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("Message", Message, typeof(System.String));
    }

    /// <summary>
    /// Reads back the entry written under the "Message" key; the key strings in both methods must
    /// stay identical.
    /// </summary>
    protected JsonEventInvalidJson(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
      Message = (System.String)info.GetValue("Message", typeof(System.String));
    }

    /// <summary>
    /// Leaves Message null until the caller assigns it before throwing.
    /// </summary>
    public JsonEventInvalidJson()
        : base()
    {
    }
  }

  /// <summary>
  /// User exception with a single narrow-string field named description.
  /// </summary>
  [Serializable]
  [ExplicitSerializationOrdered()]
  [RepositoryID("IDL:garvito.ru/ORM/JsonEventWrongType:1.0")]
  public class JsonEventWrongType : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity
  {
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public System.String description;
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("description", description, typeof(System.String));
    }

    /// <summary>
    /// Restores description from the key that GetObjectData wrote.
    /// </summary>
    protected JsonEventWrongType(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
      description = (System.String)info.GetValue("description", typeof(System.String));
    }

    public JsonEventWrongType()
        : base()
    {
    }
  }

  /// <summary>
  /// User exception carrying a narrow-string error message.
  /// </summary>
  [Serializable]
  [ExplicitSerializationOrdered()]
  [RepositoryID("IDL:garvito.ru/ORM/DBError:1.0")]
  public class DBError : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity
  {
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public System.String ErrorMessage;
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("ErrorMessage", ErrorMessage, typeof(System.String));
    }

    protected DBError(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
      ErrorMessage = (System.String)info.GetValue("ErrorMessage", typeof(System.String));
    }

    public DBError()
        : base()
    {
    }
  }

  /// <summary>
  /// User exception with no fields, so serialization adds nothing beyond the base data.
  /// </summary>
  [Serializable]
  [ExplicitSerializationOrdered()]
  [RepositoryID("IDL:garvito.ru/ORM/EmptyResult:1.0")]
  public class EmptyResult : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity
  {
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
    }

    protected EmptyResult(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }

    public EmptyResult()
        : base()
    {
    }
  }

  /// <summary>
  /// User exception with a narrow-string ErrorMessage; same serialization layout as DBError, but a
  /// different repository ID.
  /// </summary>
  [Serializable]
  [ExplicitSerializationOrdered()]
  [RepositoryID("IDL:garvito.ru/ORM/DBConditionError:1.0")]
  public class DBConditionError : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity
  {
    [StringValue]
    [ExplicitSerializationOrderNr(0)]
    [WideChar(false)]
    public System.String ErrorMessage;
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("ErrorMessage", ErrorMessage, typeof(System.String));
    }

    protected DBConditionError(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
      ErrorMessage = (System.String)info.GetValue("ErrorMessage", typeof(System.String));
    }

    public DBConditionError()
        : base()
    {
    }
  }

  /// <summary>
  /// Event record holding a type value, a timestamp, an object id, a wide-string payload and raw
  /// bytes, marshalled in order 0 to 5.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStruct()]
  [ExplicitSerializationOrdered()]
  [RepositoryID("IDL:garvito.ru/ORM/JsonEvent:1.0")]
  public struct JsonEvent : Ch.Elca.Iiop.Idl.IIdlEntity
  {

    [ExplicitSerializationOrderNr(0)]
    public garvito.ru.Notification.Guid Id;

    [ExplicitSerializationOrderNr(1)]
    public JsonEventType Type;

    [ExplicitSerializationOrderNr(2)]
    public garvito.ru.Notification.DateTime Timestamp;

    /// <summary>
    /// ObjectId is a narrow string, while AnyValues below is wide.
    /// </summary>
    [ExplicitSerializationOrderNr(3)]
    [StringValue]
    [WideChar(false)]
    public System.String ObjectId;

    [StringValue]
    [ExplicitSerializationOrderNr(4)]
    [WideChar(true)]
    public System.String AnyValues;

    /// <summary>
    /// Raw bytes sent as an octet sequence; the constructor stores the caller's array reference.
    /// </summary>
    [ExplicitSerializationOrderNr(5)]
    [IdlSequence(0)]
    public System.Byte[] BlobData;

    public JsonEvent(garvito.ru.Notification.Guid Id, JsonEventType Type, garvito.ru.Notification.DateTime Timestamp, System.String ObjectId, System.String AnyValues, System.Byte[] BlobData)
    {
      this.Id = Id;
      this.Type = Type;
      this.Timestamp = Timestamp;
      this.ObjectId = ObjectId;
      this.AnyValues = AnyValues;
      this.BlobData = BlobData;
    }
  }

  /// <summary>
  /// Time-sync event holding an id, a timestamp, a narrow-string NtpUrl and a device flag,
  /// marshalled in that order.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStruct()]
  [ExplicitSerializationOrdered()]
  [RepositoryID("IDL:garvito.ru/ORM/TimeSyncEvent:1.0")]
  public struct TimeSyncEvent : Ch.Elca.Iiop.Idl.IIdlEntity
  {

    [ExplicitSerializationOrderNr(0)]
    public garvito.ru.Notification.Guid Id;

    [ExplicitSerializationOrderNr(1)]
    public garvito.ru.Notification.DateTime Timestamp;

    [StringValue]
    [ExplicitSerializationOrderNr(2)]
    [WideChar(false)]
    public System.String NtpUrl;

    [ExplicitSerializationOrderNr(3)]
    public System.Boolean SyncIpDevices;

    public TimeSyncEvent(garvito.ru.Notification.Guid Id, garvito.ru.Notification.DateTime Timestamp, System.String NtpUrl, System.Boolean SyncIpDevices)
    {
      this.Id = Id;
      this.Timestamp = Timestamp;
      this.NtpUrl = NtpUrl;
      this.SyncIpDevices = SyncIpDevices;
    }
  }

  /// <summary>
  /// Wraps a list of event strings along with the name of the event database they belong to.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [IdlStruct()]
  [ExplicitSerializationOrdered()]
  [RepositoryID("IDL:garvito.ru/ORM/WrappedGRPCEvents:1.0")]
  public struct WrappedGRPCEvents : Ch.Elca.Iiop.Idl.IIdlEntity
  {

    [StringValue]
    [ExplicitSerializationOrderNr(0)]
    [WideChar(false)]
    public System.String EventDatabaseName;

    /// <summary>
    /// Sequence of wide strings: IdlSequence applies to the array, while StringValue and WideChar
    /// apply to each element.
    /// </summary>
    [IdlSequence(0)]
    [ExplicitSerializationOrderNr(1)]
    [StringValue]
    [WideChar(true)]
    public System.String[] events;

    /// <summary>
    /// Stores the array reference as given, without copying its elements.
    /// </summary>
    public WrappedGRPCEvents(System.String EventDatabaseName, System.String[] events)
    {
      this.EventDatabaseName = EventDatabaseName;
      this.events = events;
    }
  }
}
