/*
 * The configuration object model's units: a unit is the typed view of one object's configuration in the
 * configuration repository (an SConfigPacket: its friendly name in Meta, its values in the Main blob). A unit
 * loads its values from the packet and saves them back into one; Load and Save reach the repository through
 * the admin helper that 044 hands every unit. Written from 044's and 049's callers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using garvito.ngp.Common;
using garvito.ru.InfraServer._New;

namespace Drarerex.Ngp.BusinessLayer.Configuration
{
    public interface IUnit : INotifyPropertyChanged
    {
        /// <summary>The object's name in the repository (its access point).</summary>
        string Id { get; }
        string DisplayName { get; set; }
        /// <summary>Whether the object runs (a disabled one is kept but not started).</summary>
        bool Enabled { get; set; }
        /// <summary>The object's uid: its name in the repository.</summary>
        string GetUid();
        bool IsDirty { get; }
        void SetDirty();
        void Load();
        void Save();
        event EventHandler Loaded;
        event EventHandler Saved;
    }

    public interface IDetectorUnit : IUnit { }
    public interface IDetectorHostUnit : IUnit { }

    [Flags]
    public enum UnitCreationFlags
    {
        None = 0,
        Single = 1, CreateOnlyOne = Single,
        PersistAfterCreation = 2,
        UsedAsItem = 4,
        EmptyUidIfEventChannelUndefined = 8,
        CreateObject = 16,
        CantAddDouble = 32,
        CanBindServerAfterCreation = 64,
        CREATION_FLAG_CREATION_PAGE_UNAVAILABLE = 128,
        AllowNameOverride = 256
    }

    /// <summary>Where a state's events are processed.</summary>
    public enum EProcessingTypes { Normal, Local }

    public enum EPolylineStyles { Null, Solid, Dotted, Dashed }
}

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl
{
    /// <summary>
    /// A unit whose values are kept by name: typed properties of subclasses read and write them through
    /// GetValue/SetValue. In the packet the values are the Main blob, an XML document
    /// &lt;unit&gt;&lt;value name="..."&gt;text&lt;/value&gt;...&lt;/unit&gt;, each value in its invariant text form.
    /// </summary>
    public abstract partial class BaseUnit : IUnit
    {
        /// <summary>Packet parts: the Main blob and the Meta data.</summary>
        public const int MaskMain = 1, MaskMeta = 2;
        private const string ContentType = "text/xml";

        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private readonly HashSet<string> _readOnly = new HashSet<string>();
        private string _displayName = string.Empty;

        protected BaseUnit(string id, ConfiguratorInterface.IAdminHelper adminHelper, bool isNew)
        {
            Id = id;
            AdminHelper = adminHelper;
            IsNew = isNew;
            if (!isNew)
                Load();
        }

        protected BaseUnit(string id) : this(id, null, true) { }

        [Browsable(false)] public string Id { get; private set; }
        [Browsable(false)] public ConfiguratorInterface.IAdminHelper AdminHelper { get; private set; }
        /// <summary>Not yet in the repository: Save creates it.</summary>
        [Browsable(false)] public bool IsNew { get; private set; }
        [Browsable(false)]
        public bool IsDirty
        {
            get { return _isDirty; }
            private set
            {
                if (_isDirty == value) return;
                _isDirty = value;
                var handler = IsModifiedChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }
        private bool _isDirty;

        [Browsable(false)] public bool IsModified { get { return IsDirty; } }
        public event EventHandler IsModifiedChanged;

        private int _initializing;

        /// <summary>Values set until FinishInit are the unit's starting state: they neither dirty it nor notify.</summary>
        public void BeginInit() { _initializing++; }
        public void FinishInit() { if (_initializing > 0) _initializing--; }

        public virtual string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (_displayName == (value ?? string.Empty))
                    return;
                _displayName = value ?? string.Empty;
                Changed("DisplayName");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler Loaded;
        public event EventHandler Saved;

        public void SetDirty() { IsDirty = true; }

        /// <summary>The unit whose collection holds this one (a child is kept in its values, and saved with it).</summary>
        internal BaseUnit Parent { get; set; }

        public string GetUid() { return Id; }

        public virtual bool Enabled
        {
            get { return GetValue("Enabled", true); }
            set { SetValue("Enabled", value); }
        }

        protected T GetValue<T>(string name, T defaultValue)
        {
            string text;
            if (!_values.TryGetValue(name, out text))
                return defaultValue;
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
        }

        protected void SetValue<T>(string name, T value)
        {
            string text = value == null ? null : TypeDescriptor.GetConverter(typeof(T)).ConvertToInvariantString(value);
            string old;
            if (_values.TryGetValue(name, out old) && old == text)
                return;
            if (text == null)
                _values.Remove(name);
            else
                _values[name] = text;
            Changed(name);
        }

        private void Changed(string name)
        {
            if (_initializing > 0)
                return;
            IsDirty = true;
            Notify(name);
        }

        /// <summary>Tells the unit's listeners that a property changed (without dirtying the unit).</summary>
        protected void Notify(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>Drops every value but the named ones: the other settings read their defaults again.</summary>
        protected void ResetValues(ICollection<string> keep)
        {
            foreach (var name in _values.Keys.Where(k => !keep.Contains(k)).ToList())
            {
                _values.Remove(name);
                Changed(name);
            }
            AfterLoad();
        }

        /// <summary>The settings the repository declares read-only for this object (the packet's "readonly" value).</summary>
        public IEnumerable<string> GetReadOnlyPropertiesDeclaredInRepository()
        {
            return _readOnly;
        }

        /// <summary>The unit's collections of child units, kept inside its own values.</summary>
        private readonly List<IUnitCollectionStore> _collections = new List<IUnitCollectionStore>();

        /// <summary>The child items last loaded (a collection that a subclass adds after loading reads them then).</summary>
        private List<XElement> _items = new List<XElement>();

        internal void AddCollection(IUnitCollectionStore collection)
        {
            _collections.Add(collection);
            LoadItems(collection);
        }

        private void LoadItems(IUnitCollectionStore c)
        {
            // a child loaded again stays the same unit (the components that hold it keep reaching its owner)
            var loaded = c.Items.ToDictionary(i => i.Key, i => i.Value);
            c.Clear();
            foreach (var e in _items.Where(i => (string)i.Attribute("collection") == c.Name))
            {
                BaseUnit child;
                string key = (string)e.Attribute("key");
                if (loaded.TryGetValue(key, out child))
                    c.Put(key, child);
                else
                    child = c.Load(key);
                child._displayName = (string)e.Attribute("name") ?? string.Empty;
                child.FromXml(e.Element("unit"));
                child.IsDirty = false;
            }
        }

        /// <summary>The values by name, for a unit that writes its own document.</summary>
        internal IEnumerable<KeyValuePair<string, string>> Values { get { return _values; } }

        /// <summary>The values, then each child unit as &lt;item collection="..." key="..."&gt;&lt;unit&gt;...&lt;/item&gt;.</summary>
        internal virtual XElement ToXml()
        {
            BeforeSave();
            return new XElement("unit", _values.Select(p => new XElement("value", new XAttribute("name", p.Key), p.Value)),
                _collections.SelectMany(c => c.Items.Select(i => new XElement("item", new XAttribute("collection", c.Name),
                    new XAttribute("key", i.Key), new XAttribute("name", i.Value.DisplayName), i.Value.ToXml()))));
        }

        internal void FromXml(XElement unit)
        {
            foreach (var e in unit.Elements("value"))
                _values[(string)e.Attribute("name")] = e.Value;
            if (unit.Name != "unit")    // a server's own document (e.g. a boost archive): its elements are the values
                foreach (var e in unit.Elements().Where(e => !e.HasElements))
                    _values[e.Name.LocalName] = e.Value;
            _items = unit.Elements("item").ToList();
            foreach (var c in _collections)
                LoadItems(c);
            AfterLoad();
        }

        /// <summary>Puts what a subclass keeps outside the values into them, before they are written.</summary>
        internal virtual void BeforeSave() { }

        /// <summary>Drops what a subclass read from the values, after they are read again.</summary>
        internal virtual void AfterLoad()
        {
            foreach (var list in _lists)
                list.Value.Reload(GetValue(list.Key, string.Empty));
        }

        private readonly Dictionary<string, ValueList> _lists = new Dictionary<string, ValueList>();

        /// <summary>A list of strings kept in one value, one a line; a change to the list changes the value.</summary>
        protected System.Collections.ObjectModel.ObservableCollection<string> GetList(string name)
        {
            ValueList list;
            if (!_lists.TryGetValue(name, out list))
            {
                _lists[name] = list = new ValueList();
                list.Reload(GetValue(name, string.Empty));
                list.CollectionChanged += (s, e) => { if (!list.Reloading) SetValue(name, string.Join("\n", list)); };
            }
            return list;
        }

        private class ValueList : System.Collections.ObjectModel.ObservableCollection<string>
        {
            public bool Reloading;
            public void Reload(string text)
            {
                Reloading = true;
                Clear();
                foreach (var item in text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    Add(item);
                Reloading = false;
            }
        }

        /// <summary>Takes the values and the friendly name from a packet; the unit is then clean.</summary>
        public void LoadFrom(SConfigPacket packet)
        {
            _values.Clear();
            _readOnly.Clear();
            if ((packet.Mask & MaskMain) != 0 && packet.Main.Data != null && packet.Main.Data.Length != 0)
            {
                FromXml(XDocument.Load(new MemoryStream(packet.Main.Data)).Root);
                string readOnly;
                if (_values.TryGetValue("readonly", out readOnly))
                    _readOnly.UnionWith(readOnly.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            }
            if ((packet.Mask & MaskMeta) != 0)
                _displayName = packet.Meta.FriendlyName.LongForm ?? string.Empty;
            AfterLoad();
            IsDirty = false;
        }

        /// <summary>Writes the values and the friendly name into a packet of this object and returns it.</summary>
        public SConfigPacket SaveTo(SConfigPacket packet)
        {
            var doc = ToXml();
            packet.ServiceName = ObjectCosName;
            packet.Main = new SMainConfig(ContentType, "utf-8", Encoding.UTF8.GetBytes(doc.ToString()));
            packet.Meta.FriendlyName.LongForm = _displayName;
            packet.Meta.FriendlyName.ShortForm = packet.Meta.FriendlyName.ShortForm ?? string.Empty;
            packet.Mask |= MaskMain | MaskMeta;
            if (packet.Offers == null) packet.Offers = new SOffer[0];
            if (packet.MetaOffers == null) packet.MetaOffers = new SOffer[0];
            return packet;
        }

        /// <summary>The object the unit is kept in: its id without an access point (a service's unit is named by one).</summary>
        private omg.org.CosNaming.NameComponent[] ObjectCosName
        {
            get { return ObjectName.Parse(ObjectName.Parse(Id).FederalApplicationName).ToCosName(); }
        }

        private static void Fail(Exception e)
        {
            throw new InvalidOperationException("The configuration repository failed: " + e.Message, e);
        }

        /// <summary>Reads the object's packet from the repository (nothing to read for a new unit).</summary>
        public virtual void Load()
        {
            if (AdminHelper == null || IsNew)
                return;
            SConfigPacket packet = default(SConfigPacket);
            AdminHelper.ConfigRepository.ExecuteMethod(repo => { packet = repo.GetConfig(ObjectCosName); }, Fail);
            LoadFrom(packet);
            var handler = Loaded;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>Writes the unit into the repository: creates the object when new, else changes it.</summary>
        public virtual void Save()
        {
            if (AdminHelper != null)
            {
                var cos = ObjectCosName;
                AdminHelper.ConfigRepository.ExecuteMethod(repo =>
                {
                    var packet = SaveTo(IsNew ? default(SConfigPacket) : repo.GetConfig(cos));
                    var none = new SConfigPacket[0];
                    var changes = IsNew ? new SChangeSet(new[] { packet }, none, none) : new SChangeSet(none, new[] { packet }, none);
                    repo.Commit(changes, string.Empty);
                }, Fail);
                IsNew = false;
            }
            else if (Parent != null)
                Parent.Save();
            IsDirty = false;
            var handler = Saved;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    public interface IConnectionInfo
    {
        string Vendor { get; }
        string Model { get; set; }
        string Firmware { get; }
        string DriverName { get; }
        string DriverVersion { get; }
        string LANAddress { get; }
        ushort LANPort { get; }
        string MACAddress { get; }
    }

    /// <summary>A device found on the network or listed by a driver.</summary>
    public interface IDeviceInfo : IConnectionInfo
    {
        string Name { get; }
        string DeviceDescription { get; }
        IConnectionInfo ConnectionInfo { get; }
    }
}

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel
{
    public enum EDeviceConfigurationStatus { NotConfigured, Configured, ConfigurationFailed }

    /// <summary>Which of a camera's streams a detector takes.</summary>
    public enum CameraStreamEnum { _Min, Primary = _Min, High = _Min, Low, Alert, Archive }

    public enum TagTrackPriority { None, Low, Medium, High, VeryHigh }
}

namespace Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo
{
    /// <summary>A kind of unit a driver describes (a device model, a detector ...), known by its id.</summary>
    public class UnitType
    {
        public UnitType(string id) { Id = id; Properties = new Dictionary<string, UnitProperty>(); }
        public string Id { get; private set; }
        /// <summary>The settings the driver declares for the kind, by "type id/setting name".</summary>
        public IDictionary<string, UnitProperty> Properties { get; private set; }
        /// <summary>The driver (add-on module) that serves the kind, where one does.</summary>
        public Driver Driver { get; set; }
        public override string ToString() { return Id; }
    }

    /// <summary>A setting a driver declares for a kind of unit, with its default value.</summary>
    public class UnitProperty
    {
        public UnitProperty(string name, object defaultValue) { Name = name; DefaultValue = defaultValue; }
        public string Name { get; private set; }
        public object DefaultValue { get; private set; }
    }

    public class DetectorType : UnitType
    {
        public DetectorType(string id, uint maxCount) : base(id) { MaxCount = maxCount; Events = new List<EventConfig>(); Input = "video"; }
        public uint MaxCount { get; private set; }
        public IList<EventConfig> Events { get; private set; }
        /// <summary>What the detector takes: "video", "audio", or the kind of application data (an AppDataType name).</summary>
        public string Input { get; set; }
    }
}
