/*
 * Concrete rule actions, each derived from Action and built from its matching interface, covering
 * e-mail, SMS, GUI, arming, export, group, server script, replication, service state,
 * configuration and macro invocation. Every class has a parameterless constructor, a copy
 * constructor taking its interface, an ActionType override returning a fixed RuleActionType tag, a
 * field-by-field Equals, and a Clone that builds a new instance from the same field values. Values
 * that XML serialization cannot take directly are exposed twice: a typed property marked
 * XmlIgnore, and a surrogate property carrying the element name. TimeSpans become strings, enums
 * become ints, arrays become BoostVector and a nested action becomes an ActionHolder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using garvito.ngp.Common.Config;
using garvito.ru.ORM;
using garvito.ngp.BusinessLayer.RuleAction;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// E-mail notification action. It holds the notifier, the recipient list, the subject and the
    /// body, plus video-attachment settings (export agent, camera, archive, span and offset) used
    /// when AttachVideo is set.
    /// </summary>
    public class SendEmailAction : Action, ISendEmailAction
    {
        private string _notifier;
        /// <summary>
        /// Array view over the BoostVector's Data. It is hidden from XML so that the list is
        /// written only once, through XmlRecipients.
        /// </summary>
        [XmlIgnore]
        public string[] Recipients { get { return _recipients.Data; } set { _recipients.Data = value; } }
        /// <summary>
        /// Hands out the vector itself under the element name "Recipients". Assigning it replaces
        /// the vector instance, so Recipients then reads and writes the new one.
        /// </summary>
        [XmlElement(ElementName = "Recipients")]
        public BoostVector<string> XmlRecipients { get { return _recipients; } set { _recipients = value; } }
        private BoostVector<string> _recipients = new BoostVector<string>();

        private string _subject;
        private string _messageText;
        private bool _attachVideo;
        private string _exportAgent;
        private TimeSpan _span;
        private TimeSpan _offset;
        private string _camera;
        private string _archive;

        public SendEmailAction() { }

        /// <summary>
        /// Copies every string of the source, turning a null into "", so a copy built from a partly
        /// filled source never holds null text fields.
        /// </summary>
        public SendEmailAction(ISendEmailAction a)
        {
            _notifier = (a.Notifier != null ? (string)a.Notifier.Clone() : "");
            // A new array is built from the source list so that later edits to the source array do
            // not show up here. When the source has no recipients, the freshly created empty
            // vector is kept.
            if (a.Recipients != null)
                _recipients.Data = (new List<string>(a.Recipients)).ToArray();
            _subject = a.Subject != null ? (string)a.Subject.Clone() : "";
            _messageText = a.MessageText != null ? (string)a.MessageText.Clone() : "";
            _attachVideo = a.AttachVideo;
            _exportAgent = (a.ExportAgent != null ? (string)a.ExportAgent.Clone() : "");
            // Rebuilding from Ticks yields a TimeSpan equal to the source value.
            _span = TimeSpan.FromTicks(a.Span.Ticks);
            _offset = TimeSpan.FromTicks(a.Offset.Ticks);
            _camera = (a.Camera != null ? (string)a.Camera.Clone() : "");
            _archive = (a.Archive != null ? (string)a.Archive.Clone() : "");
        }
        #region ISendEmailAction Members

        public string Notifier { get { return _notifier; } set { _notifier = value; } }
        public string Subject { get { return _subject; } set { _subject = value; } }
        public string MessageText { get { return _messageText; } set { _messageText = value; } }
        public bool AttachVideo { get { return _attachVideo; } set { _attachVideo = value; } }
        public string ExportAgent { get { return _exportAgent; } set { _exportAgent = value; } }
        [XmlIgnore]
        public TimeSpan Span { get { return _span; } set { _span = value; } }
        /// <summary>
        /// Serialized through TimeSpan's default text form and read back with TimeSpan.Parse. For
        /// example, 90 seconds is written as "00:01:30", and that string parses back to the same
        /// span.
        /// </summary>
        [XmlElement(ElementName = "Span")]
        public string XmlSpan { get { return _span.ToString(); } set { _span = TimeSpan.Parse(value); } }
        [XmlIgnore]
        public TimeSpan Offset { get { return _offset; } set { _offset = value; } }
        [XmlElement(ElementName = "Offset")]
        public string XmlOffset { get { return _offset.ToString(); } set { _offset = TimeSpan.Parse(value); } }
        public string Camera { get { return _camera; } set { _camera = value; } }
        public string Archive { get { return _archive; } set { _archive = value; } }
        #endregion

        #region Overrides
        public override RuleActionType ActionType()
        {
            return RuleActionType.SendEmail;
        }

        /// <summary>
        /// True only for another SendEmailAction whose ten fields all match. Strings are compared
        /// by value with ==, so null and "" count as different.
        /// </summary>
        public override bool Equals(object other)
        {
            SendEmailAction a = other as SendEmailAction;
            if (a == null) return false;
            // SequenceEqual makes recipient order matter: ["a","b"] and ["b","a"] are not equal.
            return (_notifier == a._notifier)
                && (_recipients.Data.SequenceEqual(a._recipients.Data))
                && (_subject == a._subject)
                && (_messageText == a._messageText)
                && (_attachVideo == a._attachVideo)
                && (_exportAgent == a._exportAgent)
                && (_span == a._span)
                && (_offset == a._offset)
                && (_camera == a._camera)
                && (_archive == a._archive);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Strings are shared, since they are immutable. The recipient array is cloned into a new
        /// vector, so changing the clone's list leaves this instance's list unchanged.
        /// </summary>
        public override object Clone()
        {
            SendEmailAction a = new SendEmailAction();
            a._notifier = _notifier;
            // Array.Clone gives a new array holding the same string references, which is enough
            // because strings cannot be modified.
            a._recipients = new BoostVector<string>((string[])_recipients.Data.Clone());
            a._subject = _subject;
            a._messageText = _messageText;
            a._attachVideo = _attachVideo;
            a._exportAgent = _exportAgent;
            a._span = TimeSpan.FromTicks(_span.Ticks);
            a._offset = TimeSpan.FromTicks(_offset.Ticks);
            a._camera = _camera;
            a._archive = _archive;

            return a;
        }
        #endregion
    }

    /// <summary>
    /// SMS notification to a single recipient through a named notifier.
    /// </summary>
    public class SendSMSAction : Action, ISendSMSAction
    {
        private string _notifier;
        private string _recipient;
        private string _messageText;

        /// <summary>
        /// Recipient and MessageText are normalised so that a null or empty source becomes
        /// String.Empty. Notifier is copied as is and may stay null.
        /// </summary>
        public SendSMSAction(ISendSMSAction a)
        {
            _notifier = a.Notifier;
            _recipient = String.IsNullOrEmpty(a.Recipient) ? String.Empty : (string)a.Recipient.Clone();
            _messageText = String.IsNullOrEmpty(a.MessageText) ? String.Empty : (string)a.MessageText.Clone();
        }

        public SendSMSAction() { }

        #region ISendSMSAction Members

        public string Notifier { get { return _notifier; } set { _notifier = value; } }
        public string Recipient { get { return _recipient; } set { _recipient = value; } }
        public string MessageText { get { return _messageText; } set { _messageText = value; } }

        #endregion
        #region Overrides
        public override RuleActionType ActionType()
        {
            return RuleActionType.SendSMS;
        }

        /// <summary>
        /// Plain == on the three strings. Because setters accept null while the copy constructor
        /// stores "", a null set through a property does not equal an instance copied from a null
        /// source.
        /// </summary>
        public override bool Equals(object other)
        {
            SendSMSAction a = other as SendSMSAction;
            if (a == null) return false;
            return (_notifier == a._notifier)
                && (_recipient == a._recipient)
                && (_messageText == a._messageText);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override object Clone()
        {
            SendSMSAction a = new SendSMSAction();
            a._notifier = _notifier;
            a._recipient = _recipient;
            a._messageText = _messageText;

            return a;
        }
        #endregion
    }

    /// <summary>
    /// Action handled by the user interface, identified by a Guid and carrying a data string plus a
    /// separate CancelData string.
    /// </summary>
    public class GuiAction : Action, IGuiAction
    {
        #region IGuiAction Members

        public Guid Id { get { return _id; } set { _id = value; } }
        public string Data { get { return _data; } set { _data = value; } }
        public string CancelData { get { return _cancelData; } set { _cancelData = value; } }
        #endregion

        /// <summary>
        /// Defaults: empty Guid and empty strings, so Equals on a freshly constructed instance
        /// compares defined values.
        /// </summary>
        private Guid _id = Guid.Empty;
        private string _data = String.Empty;
        private string _cancelData = String.Empty;

        public GuiAction() { }
        public GuiAction(Guid id) { _id = id; }
        /// <summary>
        /// The data argument must not be null, because Clone is called on it. CancelData keeps its
        /// empty default.
        /// </summary>
        public GuiAction(Guid id, string data) { _id = new Guid(id.ToString()); _data = (string)data.Clone(); }

        /// <summary>
        /// Data and CancelData are copied as references, so a null in the source stays null here.
        /// </summary>
        public GuiAction(IGuiAction a)
        {
            _id = new Guid(a.Id.ToString());
            _data = a.Data;
            _cancelData = a.CancelData;
        }

        #region Overrides
        public override RuleActionType ActionType()
        {
            return RuleActionType.Gui;
        }

        public override bool Equals(object other)
        {
            GuiAction a = other as GuiAction;
            if (a == null) return false;
            return (_id.Equals(a._id))
                && (_data == a._data)
                && (_cancelData == a._cancelData);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override object Clone()
        {
            GuiAction a = new GuiAction();
            a._id = new Guid(_id.ToString());
            a._data = _data;
            a._cancelData = _cancelData;

            return a;
        }
        #endregion
    }

    /// <summary>
    /// Action that sets the armed state of a zone, named by the Zone string. NewState holds the
    /// target state.
    /// </summary>
    public class ArmStateAction : Action, IArmStateAction
    {
        #region IArmStateAction Members

        public string Zone { get { return _zone; } set { _zone = value; } }
        public bool NewState { get { return _newState; } set { _newState = value; } }
        #endregion

        private string _zone = String.Empty;
        /// <summary>
        /// Defaults to true, so an instance built without values targets the true state.
        /// </summary>
        private bool _newState = true;

        public ArmStateAction() { }

        public ArmStateAction(IArmStateAction a)
        {
            _zone = a.Zone;
            _newState = a.NewState;
        }

        #region Overrides
        public override RuleActionType ActionType()
        {
            return RuleActionType.ArmState;
        }

        public override bool Equals(object other)
        {
            ArmStateAction a = other as ArmStateAction;
            if (a == null) return false;
            return (_zone == a._zone)
                && (_newState == a._newState);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override object Clone()
        {
            ArmStateAction a = new ArmStateAction();
            a._zone = _zone;
            a._newState = _newState;

            return a;
        }
        #endregion
    }

    /// <summary>
    /// Export action: an agent exports the camera and archive over a span and offset, using the
    /// mode, the timezone Guid, the file-name and comment formats and the subtitle flag.
    /// </summary>
    public class MMExportAction : Action, IMMExportAction
    {
        private string _exportAgent = String.Empty;
        private MMExportMode _exportMode;
        private Guid _timezone = Guid.Empty;
        private TimeSpan _span = TimeSpan.Zero;
        private TimeSpan _offset = TimeSpan.Zero;
        private string _camera = String.Empty;
        private string _archive = String.Empty;
        private string _filenameFormat = String.Empty;
        private string _commentFormat = String.Empty;
        private bool _burnSubtitle = false;

        #region IMMExportAction Members

        public string ExportAgent { get { return _exportAgent; } set { _exportAgent = value; } }
        [XmlIgnore]
        public MMExportMode ExportMode { get { return _exportMode; } set { _exportMode = value; } }
        /// <summary>
        /// The enum is written as its integer value and cast back on read. A stored 2 therefore
        /// becomes (MMExportMode)2, whether or not that value is named.
        /// </summary>
        [XmlElement(ElementName = "ExportMode")]
        public int XmlExportMode { get { return (int)_exportMode; } set { _exportMode = (MMExportMode)value; } }
        public Guid Timezone { get { return _timezone; } set { _timezone = value; } }
        [XmlIgnore]
        public TimeSpan Span { get { return _span; } set { _span = value; } }
        [XmlElement(ElementName = "Span")]
        public string XmlSpan { get { return _span.ToString(); } set { _span = TimeSpan.Parse(value); } }
        [XmlIgnore]
        public TimeSpan Offset { get { return _offset; } set { _offset = value; } }
        [XmlElement(ElementName = "Offset")]
        public string XmlOffset { get { return _offset.ToString(); } set { _offset = TimeSpan.Parse(value); } }
        public string Camera { get { return _camera; } set { _camera = value; } }
        public string Archive { get { return _archive; } set { _archive = value; } }
        public string FilenameFormat { get { return _filenameFormat; } set { _filenameFormat = value; } }
        public string CommentFormat { get { return _commentFormat; } set { _commentFormat = value; } }
        public bool BurnSubtitle { get { return _burnSubtitle; } set { _burnSubtitle = value; } }
        #endregion

        public MMExportAction() { }
        /// <summary>
        /// Only FilenameFormat and CommentFormat are guarded, with null becoming String.Empty.
        /// ExportAgent, Camera and Archive are copied as references and may be null.
        /// </summary>
        public MMExportAction(IMMExportAction a)
        {
            _exportAgent = a.ExportAgent;
            _exportMode = a.ExportMode;
            _offset = TimeSpan.FromTicks(a.Offset.Ticks);
            _span = TimeSpan.FromTicks(a.Span.Ticks);
            _timezone = a.Timezone;
            _camera = a.Camera;
            _archive = a.Archive;
            _filenameFormat = a.FilenameFormat != null ? (string)a.FilenameFormat.Clone() : String.Empty;
            _commentFormat = a.CommentFormat != null ? (string)a.CommentFormat.Clone() : String.Empty;
            _burnSubtitle = a.BurnSubtitle;
        }

        #region Overrides
        public override RuleActionType ActionType()
        {
            return RuleActionType.MMExport;
        }

        /// <summary>
        /// String.Equals is called on this instance's format fields, so they must be non-null.
        /// Defaults and the copy constructor keep them non-null, but the property setters accept
        /// null.
        /// </summary>
        public override bool Equals(object other)
        {
            MMExportAction a = other as MMExportAction;
            if (a == null) return false;
            return (_exportAgent == a._exportAgent)
                && (_exportMode == a._exportMode)
                && (_timezone.Equals(a._timezone))
                && (_span.Equals(a._span))
                && (_offset.Equals(a._offset))
                && (_camera == a._camera)
                && (_archive == a._archive)
                && (_filenameFormat.Equals(a._filenameFormat))
                && (_commentFormat.Equals(a._commentFormat))
                && (_burnSubtitle == a._burnSubtitle);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Clone also calls Clone on both format strings, so they must be non-null here as well.
        /// </summary>
        public override object Clone()
        {
            MMExportAction a = new MMExportAction();
            a._exportAgent = _exportAgent;
            a._exportMode = _exportMode;
            a._timezone = new Guid(_timezone.ToString());
            a._span = TimeSpan.FromTicks(_span.Ticks);
            a._offset = TimeSpan.FromTicks(_offset.Ticks);
            a._camera = _camera;
            a._archive = _archive;
            a._filenameFormat = (string)_filenameFormat.Clone();
            a._commentFormat = (string)_commentFormat.Clone();
            a._burnSubtitle = _burnSubtitle;

            return a;
        }
        #endregion
    }

    /// <summary>
    /// Wraps another action together with a group Guid and a Random flag. The nested action is
    /// stored only as an Impl Action.
    /// </summary>
    public class GroupAction : Action, IGroupAction
    {
        private Guid _group = Guid.Empty;
        private bool _random = false;
        private Action _action;

        public GroupAction(IGroupAction ga)
        {
            _group = new Guid(ga.Group.ToString());
            _random = ga.Random;
            // The property named Action hides the base type name inside this class, so the type is
            // reached through its global:: path. Its static Convert turns the interface's nested
            // action into an Impl Action.
            _action = global::garvito.ngp.BusinessLayer.Impl.Action.Convert(ga.Action);
        }

        public GroupAction() { }

        #region IGroupAction Members

        public Guid Group { get { return _group; } set { _group = value; } }
        public bool Random { get { return _random; } set { _random = value; } }
        /// <summary>
        /// Typed as object for the interface. Every assignment goes through Action.Convert, so the
        /// stored field is always an Impl Action.
        /// </summary>
        [XmlIgnore]
        public object Action { get { return _action; } set { _action = global::garvito.ngp.BusinessLayer.Impl.Action.Convert(value); } }
        /// <summary>
        /// Each read wraps the current action in a new ActionHolder. Each write unwraps it with
        /// GetAction, which lets the nested action of any concrete type round-trip through XML.
        /// </summary>
        [XmlElement(ElementName = "Action")]
        public ActionHolder XmlAction { get { return new ActionHolder(_action); } set { _action = value.GetAction(); } }
        #endregion

        #region Overrides
        public override RuleActionType ActionType()
        {
            return RuleActionType.Group;
        }

        /// <summary>
        /// object.Equals copes with either nested action being null, and otherwise defers to the
        /// nested action's own Equals.
        /// </summary>
        public override bool Equals(object other)
        {
            GroupAction a = other as GroupAction;
            if (a == null) return false;
            return (_group == a._group)
                && (_random == a._random)
                && (object.Equals(_action, a._action));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Built through the copy constructor, so the nested action passes through Action.Convert
        /// again.
        /// </summary>
        public override object Clone()
        {
            return new GroupAction(this);
        }
        #endregion
    }

    /// <summary>
    /// Runs a script with optional arguments on a named server.
    /// </summary>
    public class ServerAction : Action, IServerAction
    {
        private string _script = String.Empty;
        private string _arguments = String.Empty;
        private string _server = String.Empty;

        public ServerAction() { }
        /// <summary>
        /// Script, arguments and server must be non-null, because Clone is called on each one.
        /// </summary>
        public ServerAction(string script, string server) { _script = (string)script.Clone(); _server = (string)server.Clone(); }
        public ServerAction(string script, string arguments, string server) { _script = (string)script.Clone(); _arguments = (string)arguments.Clone(); _server = (string)server.Clone(); }

        /// <summary>
        /// Script and Server must be non-null. Arguments may be null and then becomes String.Empty.
        /// </summary>
        public ServerAction(IServerAction a)
        {
            _script = (string)a.Script.Clone();
            _arguments = a.Arguments != null ? (string)a.Arguments.Clone() : String.Empty;
            _server = (string)a.Server.Clone();
        }

        #region IServerAction Members

        public string Script { get { return _script; } set { _script = value; } }
        public string Arguments { get { return _arguments; } set { _arguments = value; } }
        public string Server { get { return _server; } set { _server = value; } }
        #endregion

        #region Overrides
        public override RuleActionType ActionType()
        {
            return RuleActionType.Server;
        }

        public override bool Equals(object other)
        {
            ServerAction a = other as ServerAction;
            if (a == null) return false;
            return (_script == a._script)
                && (_arguments == a._arguments)
                && (_server == a._server);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Goes through the public properties, so all three must be non-null at the time of
        /// cloning.
        /// </summary>
        public override object Clone()
        {
            ServerAction a = new ServerAction();
            a.Script = (string)Script.Clone();
            a.Arguments = (string)Arguments.Clone();
            a.Server = (string)Server.Clone();
            return a;
        }
        #endregion
    }

    /// <summary>
    /// Replication action with a mode plus a time window (timezone, span, offset) for a camera and
    /// archive.
    /// </summary>
    public class ReplicationAction : Action, IReplicationAction
    {
        /// <summary>
        /// Defaults to EReplicationMode.On.
        /// </summary>
        private EReplicationMode _mode = EReplicationMode.On;
        private Guid _timezone = Guid.Empty;
        private TimeSpan _span = TimeSpan.Zero;
        private TimeSpan _offset = TimeSpan.Zero;
        private string _camera = String.Empty;
        private string _archive = String.Empty;

        public ReplicationAction() { }
        /// <summary>
        /// Camera and Archive must be non-null, because Clone is called on each one.
        /// </summary>
        public ReplicationAction(IReplicationAction a)
        {
            _mode = a.Mode;
            _offset = TimeSpan.FromTicks(a.Offset.Ticks);
            _span = TimeSpan.FromTicks(a.Span.Ticks);
            _timezone = a.Timezone;
            _camera = (string)a.Camera.Clone();
            _archive = (string)a.Archive.Clone();
        }

        #region IReplicationAction Members

        [XmlIgnore]
        public EReplicationMode Mode { get { return _mode; } set { _mode = value; } }
        /// <summary>
        /// The enum is stored as its integer value, in the same way as XmlExportMode.
        /// </summary>
        [XmlElement(ElementName = "Mode")]
        public int XmlMode { get { return (int)_mode; } set { _mode = (EReplicationMode)value; } }
        public Guid Timezone { get { return _timezone; } set { _timezone = value; } }
        [XmlIgnore]
        public TimeSpan Span { get { return _span; } set { _span = value; } }
        [XmlElement(ElementName = "Span")]
        public string XmlSpan { get { return _span.ToString(); } set { _span = TimeSpan.Parse(value); } }
        [XmlIgnore]
        public TimeSpan Offset { get { return _offset; } set { _offset = value; } }
        [XmlElement(ElementName = "Offset")]
        public string XmlOffset { get { return _offset.ToString(); } set { _offset = TimeSpan.Parse(value); } }
        public string Camera { get { return _camera; } set { _camera = value; } }
        public string Archive { get { return _archive; } set { _archive = value; } }
        #endregion

        #region Overrides
        public override RuleActionType ActionType()
        {
            return RuleActionType.Replication;
        }

        /// <summary>
        /// The camera and archive are compared with String.Equals on this instance's fields, which
        /// requires those fields to be non-null.
        /// </summary>
        public override bool Equals(object other)
        {
            ReplicationAction a = other as ReplicationAction;
            if (a == null) return false;
            return (_mode == a._mode)
                && (_timezone.Equals(a._timezone))
                && (_span.Equals(a._span))
                && (_offset.Equals(a._offset))
                && (_camera.Equals(a._camera))
                && (_archive.Equals(a._archive));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override object Clone()
        {
            ReplicationAction a = new ReplicationAction();
            a._mode = _mode;
            a._timezone = new Guid(_timezone.ToString());
            a._span = TimeSpan.FromTicks(_span.Ticks);
            a._offset = TimeSpan.FromTicks(_offset.Ticks);
            a._camera = (string)_camera.Clone();
            a._archive = (string)_archive.Clone();

            return a;
        }
        #endregion
    }

    /// <summary>
    /// Action that enables or disables a service, named by the Service string.
    /// </summary>
    public class ServiceStateAction : Action, IServiceStateAction
    {
        private string _service = String.Empty;
        private bool _enable = true;

        public ServiceStateAction() { }
        public ServiceStateAction(IServiceStateAction a)
        {
            _service = (string)a.Service.Clone();
            _enable = a.Enable;
        }

        #region IServiceStateAction Members

        public string Service { get { return _service; } set { _service = value; } }
        public bool Enable { get { return _enable; } set { _enable = value; } }
        #endregion

        #region Overrides
        public override RuleActionType ActionType()
        {
            return RuleActionType.ServiceState;
        }

        /// <summary>
        /// String.Equals is called on _service, so it must be non-null here. The default and the
        /// copy constructor supply non-null values as long as the source's Service is non-null.
        /// </summary>
        public override bool Equals(object other)
        {
            ServiceStateAction a = other as ServiceStateAction;
            if (a == null) return false;
            return (_service.Equals(a._service)
                && _enable == a._enable);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override object Clone()
        {
            ServiceStateAction a = new ServiceStateAction();
            a._service = (string)_service.Clone();
            a._enable = _enable;
        
            return a;
        }
        #endregion
    }

    /// <summary>
    /// Assigns a list of name/value properties to the item named by Configurable.
    /// </summary>
    public class ConfigureAction : Action, IConfigureAction
    {
        private string _configurable = String.Empty;
        /// <summary>
        /// Holds concrete Property objects so that the XML serializer can use Property's own
        /// IXmlSerializable code for each element.
        /// </summary>
        private BoostVector<Property> _properties = new BoostVector<Property>();
        /// <summary>
        /// The getter returns the Property array as IProperty[] through array covariance. The
        /// setter wraps each incoming IProperty in a new Property.
        /// </summary>
        [XmlIgnore]
        public IProperty[] Properties { get { return _properties.Data; } set { _properties.Data = Convert(value); } }
        /// <summary>
        /// Exposes the vector under the element name "Properties". Assigning it replaces the vector
        /// instance.
        /// </summary>
        [XmlElement(ElementName = "Properties")]
        public BoostVector<Property> XmlProperties { get { return _properties; } set { _properties = value; } }

        public ConfigureAction() { }

        /// <summary>
        /// Configurable and Properties must be non-null. Each property is rewrapped, so the new
        /// list holds its own Property objects, while the Values themselves are shared references.
        /// </summary>
        public ConfigureAction(IConfigureAction a)
        {
            _configurable = (string)a.Configurable.Clone();
            _properties.Data = Convert(a.Properties);
        }

        /// <summary>
        /// Builds one new Property per element, keeping their order. A null array fails at the
        /// foreach, and an empty array gives an empty result.
        /// </summary>
        private Property[] Convert(IProperty[] props)
        {
            List<Property> l = new List<Property>();

            foreach (IProperty p in props)
                l.Add(new Property(p));

            return l.ToArray();
        }

        #region IConfigureAction Members

        public string Configurable { get { return _configurable; } set { _configurable = value; } }
        #endregion
        #region Overrides
        public override RuleActionType ActionType()
        {
            return RuleActionType.ConfigurableField;
        }

        /// <summary>
        /// Properties are compared in order as (Name, Value) tuples, and Value goes through
        /// object.Equals. A boxed int 1 and a boxed double 1.0 are therefore not equal.
        /// </summary>
        public override bool Equals(object other)
        {
            ConfigureAction a = other as ConfigureAction;
            if (a == null) return false;
            return (_configurable.Equals(a._configurable))
                && (_properties.Data.Select(p => Tuple.Create(p.Name, p.Value)).SequenceEqual(a._properties.Data.Select(p => Tuple.Create(p.Name, p.Value))));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Delegates to the copy constructor, so the clone gets new Property objects holding the
        /// same Name and Value references.
        /// </summary>
        public override object Clone()
        {
            return new ConfigureAction(this);
        }
        #endregion

        /// <summary>
        /// One configuration entry whose Value may be an int, double, bool or string. It writes its
        /// own XML so that the Value's type survives a round trip.
        /// </summary>
        public class Property : IProperty, System.Xml.Serialization.IXmlSerializable
        {
            public string Name { get; set; }
            public object Value { get; set; }

            /// <summary>
            /// Both members start as empty strings, and they keep these values when ReadXml meets
            /// an empty element.
            /// </summary>
            public Property()
            {
                Name = String.Empty;
                Value = String.Empty;
            }
            public Property(IProperty p)
            {
                Name = p.Name;
                Value = p.Value;
            }

            #region IXmlSerializable Members

            /// <summary>
            /// Expects child elements in the fixed order Name, Type, Value. Each ReadElementString
            /// consumes one element, so a different order or a missing element throws.
            /// </summary>
            void System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader reader)
            {
                // An empty element such as <Properties /> carries no children, so the constructor
                // defaults are kept.
                if (reader.IsEmptyElement)
                    return;

                // Moves past the wrapper start tag onto the first child element.
                reader.Read();
                Name = reader.ReadElementString("Name");

                string type = reader.ReadElementString("Type");

                // The Type text picks the parse. "int" goes through Convert.ToInt32 and "double"
                // through invariant-culture parsing. "bool" gives false only for "0" and true for
                // any other text, so "1" and "true" both read as true. Any other type name keeps
                // Value as the raw string.
                if (type == "int")
                    Value = System.Convert.ToInt32(reader.ReadElementString("Value"));
                else if (type == "double")
                    Value = Double.Parse(reader.ReadElementString("Value"), System.Globalization.NumberFormatInfo.InvariantInfo);
                else if (type == "bool")
                    Value = System.Convert.ToBoolean(reader.ReadElementString("Value") == "0" ? false : true);
                else Value = reader.ReadElementString("Value");

                // Consumes the wrapper end tag so that the reader is positioned for the next
                // sibling element.
                reader.ReadEndElement();
            }

            /// <summary>
            /// Writes Name, Type and Value as child elements in the order ReadXml expects. The
            /// wrapper element itself is written by the serializer.
            /// </summary>
            void System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter writer)
            {
                writer.WriteElementString("Name", Name);

                // The type is tested in the order int, double, bool. Each branch writes a Type
                // string that ReadXml maps back to the same CLR type.
                if (Value is int)
                {
                    writer.WriteElementString("Type", "int");
                    writer.WriteElementString("Value", ((int)Value).ToString());
                }
                else if (Value is double)
                {
                    writer.WriteElementString("Type", "double");
                    // The invariant culture keeps the decimal point fixed, so 1.5 is written as
                    // "1.5" under any current culture and parses back identically.
                    writer.WriteElementString("Value", ((double)Value).ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                }
                else if (Value is bool)
                {
                    writer.WriteElementString("Type", "bool");
                    // Booleans are written as "1" or "0", matching ReadXml, which treats "0" as
                    // false.
                    writer.WriteElementString("Value", (bool)Value ? "1" : "0");
                }
                else
                {
                    // Anything that is not an int, double or bool is cast to string. Value must
                    // therefore be a string or null at this point, or the cast throws.
                    writer.WriteElementString("Type", "string");
                    writer.WriteElementString("Value", (string)Value);
                }
            }

            /// <summary>
            /// No schema is supplied. The element layout is defined only by ReadXml and WriteXml.
            /// </summary>
            System.Xml.Schema.XmlSchema System.Xml.Serialization.IXmlSerializable.GetSchema()
            {
                return null;
            }

            #endregion
        }
    }

    /// <summary>
    /// Action that invokes the macro identified by a Guid.
    /// </summary>
    public class InvokeMacroAction : Action, IInvokeMacroAction
    {
        private Guid _macro = Guid.Empty;

        public InvokeMacroAction() { }
        public InvokeMacroAction(Guid macro) { _macro = macro; }

        /// <summary>
        /// Rebuilding the Guid from its string form yields an equal Guid value.
        /// </summary>
        public InvokeMacroAction(IInvokeMacroAction a)
        {
            _macro = new Guid(a.Macro.ToString());
        }

        #region IInvokeMacroAction Members

        public Guid Macro { get { return _macro; } set { _macro = value; } }
        #endregion

        #region Overrides
        public override RuleActionType ActionType()
        {
            return RuleActionType.InvokeMacro;
        }

        /// <summary>
        /// Two instances are equal exactly when they refer to the same macro Guid.
        /// </summary>
        public override bool Equals(object other)
        {
            InvokeMacroAction a = other as InvokeMacroAction;
            if (a == null) return false;
            return (_macro.Equals(a._macro));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override object Clone()
        {
            return new InvokeMacroAction(this);
        }
        #endregion
    }
}
