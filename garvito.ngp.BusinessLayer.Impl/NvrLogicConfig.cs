/*
 * Holds the NVR logic settings that are serialized to XML. The six TimeSpan settings travel as
 * text through Xml* wrapper properties, and macros and counters live in XML-bound collections.
 * Callers reach macros, counters and the per-role macro ACL through accessor methods that take a
 * private lock, and get clones of macros and counters rather than the stored objects. GetMacros
 * builds a cached dictionary of clones, and SetMacros resets that cache. The copy constructor,
 * which Clone uses, rebuilds each collection from another INvrLogicConfig through its accessors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class NvrLogicConfig : INvrLogicConfig, ICloneable
    {
        /// <summary>
        /// Written as the version attribute of the serialized element; nothing else in the class
        /// reads it.
        /// </summary>
        [XmlAttribute("version")]
        public string version = "1";

        /// <summary>
        /// The TimeSpan itself is kept out of XML and XmlUserAlertTTL carries it as text; the Order
        /// values 1 to 10 fix the element sequence.
        /// </summary>
        [XmlIgnore]
        public TimeSpan UserAlertTTL { get; set; } = TimeSpan.FromMinutes(5);

        [XmlElement(ElementName = "user_alert_ttl", Order = 1)]
        public string XmlUserAlertTTL
        {
            // TimeSpan.ToString uses the constant format, so five minutes is written as 00:05:00
            // and TimeSpan.Parse reads it back; text that Parse cannot read throws FormatException
            // during deserialization.
            get { return UserAlertTTL.ToString(); }
            set { UserAlertTTL = TimeSpan.Parse(value); }
        }

        [XmlIgnore]
        public TimeSpan RuleAlertTTL { get; set; } = TimeSpan.FromMinutes(5);

        [XmlElement(ElementName = "rule_alert_ttl", Order = 2)]
        public string XmlRuleAlertTTL
        {
            get { return RuleAlertTTL.ToString(); }
            set { RuleAlertTTL = TimeSpan.Parse(value); }
        }

        [XmlIgnore]
        public TimeSpan ConditionalTTL { get; set; } = TimeSpan.FromMinutes(5);

        [XmlElement(ElementName = "conditional_ttl", Order = 3)]
        public string XmlConditionalTTL
        {
            get { return ConditionalTTL.ToString(); }
            set { ConditionalTTL = TimeSpan.Parse(value); }
        }

        /// <summary>
        /// Defaults to 48 hours, which ToString writes as 2.00:00:00.
        /// </summary>
        [XmlIgnore]
        public TimeSpan UnconditionalTTL { get; set; } = TimeSpan.FromHours(48);

        [XmlElement(ElementName = "unconditional_ttl", Order = 4)]
        public string XmlUnconditionalTTL
        {
            get { return UnconditionalTTL.ToString(); }
            set { UnconditionalTTL = TimeSpan.Parse(value); }
        }

        [XmlIgnore]
        public TimeSpan MaxEventAge { get; set; } = TimeSpan.FromDays(30);

        [XmlElement(ElementName = "max_event_age", Order = 5)]
        public string XmlMaxEventAge
        {
            get { return MaxEventAge.ToString(); }
            set { MaxEventAge = TimeSpan.Parse(value); }
        }

        [XmlIgnore]
        public TimeSpan EventCleanupPeriod { get; set; } = TimeSpan.FromDays(1);

        [XmlElement(ElementName = "event_cleanup_period", Order = 6)]
        public string XmlEventCleanupPeriod
        {
            get { return EventCleanupPeriod.ToString(); }
            set { EventCleanupPeriod = TimeSpan.Parse(value); }
        }

        [XmlIgnore]
        public string AlertProcessingMode { get; set; } = "simple";

        /// <summary>
        /// Plain pass-through, so if the element is absent the default value simple stays in place.
        /// </summary>
        [XmlElement(ElementName = "alert_processing_mode", Order = 7)]
        public string XmlAlertProcessingMode
        {
            get { return AlertProcessingMode; }
            set { AlertProcessingMode = value; }
        }

        /// <summary>
        /// Serialized directly; the copy constructor can take it only from another NvrLogicConfig.
        /// </summary>
        [XmlElement(ElementName = "alert_required_comment", Order = 8)]
        public UInt32 AlertRequiredComment { get; set; }

        /// <summary>
        /// Maps a role ID to a list of GUID pairs; it is not serialized, so it survives only in
        /// memory and through the copy constructor.
        /// </summary>
        [XmlIgnore]
        public IDictionary<Guid, List<Tuple<Guid, Guid>>> MacroACL { get; set; }
            = new Dictionary<Guid, List<Tuple<Guid, Guid>>>();

        /// <summary>
        /// Returns the stored list itself when the role is present, so changes to it reach
        /// MacroACL; an unknown role gets a new empty list that is not added to the dictionary.
        /// </summary>
        public List<Tuple<Guid, Guid>> GetMacroACL(Guid roleID)
        {
            lock (_lock)
            {
                List<Tuple<Guid, Guid>> acl;

                if (MacroACL.TryGetValue(roleID, out acl))
                {
                    return acl;
                }

                return new List<Tuple<Guid, Guid>>();
            }
        }

        /// <summary>
        /// Adds or replaces the whole list for the role and keeps the passed list instance as
        /// given.
        /// </summary>
        public void SetMacroACL(Guid roleID, List<Tuple<Guid, Guid>> macroIDs)
        {
            lock (_lock)
            {
                if (MacroACL.ContainsKey(roleID))
                {
                    MacroACL[roleID] = macroIDs;
                }
                else
                {
                    MacroACL.Add(roleID, macroIDs);
                }
            }
        }

        [XmlElement(ElementName = "macros", Order = 9)]
        public VarietyDictionary<System.Guid, Macro, MacroXmlAdapter> Macros = new VarietyDictionary<System.Guid, Macro, MacroXmlAdapter>();


        /// <summary>
        /// Lazily built snapshot of cloned macros, where null means it must be rebuilt. SetMacros
        /// is the only shown code that resets it, so direct changes to Macros made after it is
        /// built are not seen by GetMacros.
        /// </summary>
        private IDictionary<Guid, IMacro> _macroCache = null;
        public IDictionary<Guid, IMacro> GetMacros()
        {
            lock (_lock)
            {
                if (_macroCache == null)
                {
                    var macros = new Dictionary<Guid, IMacro>();

                    foreach (var kvp in Macros)
                    {
                        macros.Add(kvp.Key, (IMacro)kvp.Value.Clone());
                    }
                    _macroCache = macros;
                }
                // Every caller gets the same cached dictionary, so changes made to it are seen by
                // later callers.
                return _macroCache;
            }          
        }

        public void SetMacros(IDictionary<Guid, IMacro> macros)
        {
            lock (_lock)
            {
                // Dropping the cache first makes the next GetMacros call clone the new contents.
                _macroCache = null;
                Macros.Clear();
                foreach (var kvp in macros)
                {
                    // Each incoming macro is wrapped in a new Macro, the type the XML adapter
                    // stores.
                    Macros.Add(kvp.Key, new Macro(kvp.Value));
                }
            }
        }

        public IMacro GetMacro(Guid id)
        {
            lock (_lock)
            {
                Macro m;
                // Unlike GetMacros, this returns the stored Macro itself and not a clone; an
                // unknown ID gives null.
                return Macros.TryGetValue(id, out m) ? m : null;
            }
        }

        [XmlElement(ElementName = "counters", Order = 10)]
        public VarietyList<Counter, CounterXmlAdapter> Counters = new VarietyList<Counter, CounterXmlAdapter>();


        public IList<ICounter> GetCounters()
        {
            lock (_lock)
            {
                // Each counter is cloned, so edits to the returned list or its items leave
                // Counters untouched.
                return Counters.Select(c => (ICounter)c.Clone()).ToList();
            }
        }

        public void SetCounters(IList<ICounter> counters)
        {
            lock(_lock)
            {
                Counters.Clear();
                Counters.AddRange(counters.Select(c => new Counter(c)));
            }
        }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; the defaults above stay until
        /// elements overwrite them.
        /// </summary>
        public NvrLogicConfig() { }

        public NvrLogicConfig(INvrLogicConfig cfg)
        {
            UserAlertTTL = cfg.UserAlertTTL;
            RuleAlertTTL = cfg.RuleAlertTTL;
            ConditionalTTL = cfg.ConditionalTTL;
            UnconditionalTTL = cfg.UnconditionalTTL;
            MaxEventAge = cfg.MaxEventAge;
            EventCleanupPeriod = cfg.EventCleanupPeriod;
            AlertProcessingMode = cfg.AlertProcessingMode;
            // Any other INvrLogicConfig gives 0, because the interface does not expose this value.
            AlertRequiredComment = (cfg as NvrLogicConfig)?.AlertRequiredComment ?? 0;
            // Copies the dictionary but not its lists, so both configs share each role's list
            // instance.
            MacroACL = new Dictionary<Guid, List<Tuple<Guid, Guid>>>(cfg.MacroACL);

            // GetMacros on cfg already clones, and new Macro wraps that clone again; for an
            // NvrLogicConfig source its lock is held one call at a time, not across the whole
            // copy.
            foreach (var kvp in cfg.GetMacros())
                Macros.Add(kvp.Key, new Macro(kvp.Value));
            this.Counters.AddRange(cfg.GetCounters().Select(c => new Counter(c)));
        }

        public override bool Equals(object obj)
        {
            NvrLogicConfig nvrLogic = obj as NvrLogicConfig;

            // Compares by value; the ACL matches when both sides hold the same role keys and each
            // role's pairs are equal and in the same order.
            return ((nvrLogic != null) &&
                    UserAlertTTL.Equals(nvrLogic.UserAlertTTL) &&
                    UnconditionalTTL.Equals(nvrLogic.UnconditionalTTL) &&
                    RuleAlertTTL.Equals(nvrLogic.RuleAlertTTL) &&
                    ConditionalTTL.Equals(nvrLogic.ConditionalTTL) &&
                    MaxEventAge.Equals(nvrLogic.MaxEventAge) &&
                    EventCleanupPeriod.Equals(nvrLogic.EventCleanupPeriod) &&
                    AlertProcessingMode == nvrLogic.AlertProcessingMode &&
                    Macros.Equals(nvrLogic.Macros) &&
                    Counters.Equals(nvrLogic.Counters) &&
                    MacroACL.Count == nvrLogic.MacroACL.Count &&
                    MacroACL.All(p => nvrLogic.MacroACL.TryGetValue(p.Key, out var acl) && acl.SequenceEqual(p.Value))
                   );
        }

        /// <summary>
        /// Guards MacroACL, Macros, the macro cache and Counters inside the accessor methods; the
        /// constructors and Equals do not take it.
        /// </summary>
        private object _lock = new object();

        public object Clone()
        {
            // Reuses the copy constructor, so the clone gets new macro and counter objects but
            // shares the ACL lists.
            return new NvrLogicConfig(this);
        }
    }
}
