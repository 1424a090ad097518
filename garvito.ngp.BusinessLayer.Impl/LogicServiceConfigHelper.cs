/*
 * Holds the logic service settings and moves them to and from the config repository. LogicConfig
 * is the XML root and wraps a LogicServiceConfig as its main_config element.
 * LogicServiceConfigHelper turns that root into a text/xml, utf-8 main part of an SConfigPacket,
 * and parses such a part back into a LogicConfig. The part is stored under the name NvrLogic.0
 * with mask 0x01.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using garvito.ngp.Common.Config;
using CommonNotification;
using ConfiguratorInterface;
using garvito.ru.InfraServer._New;

namespace garvito.ngp.BusinessLayer.Impl
{
    [XmlRoot]
    public class LogicConfig : BoostConfig, ICloneable, IVersionableConfig
    {
        [XmlElement(ElementName = "main_config")]
        public LogicServiceConfig Config { get; set; }

        [XmlIgnore]
        public string Revision { get { return Config.Revision; } set { Config.Revision = value; } }

        public LogicConfig()
        {
            Config = new LogicServiceConfig();
        }

        public LogicConfig(ILogicServiceConfig cfg)
        {
            Config = new LogicServiceConfig(cfg);
        }

        public override bool Equals(object obj)
        {
            var cfg = obj as LogicConfig;
            if (cfg == null)
                return false;

            // Equality depends only on the wrapped config, including its revision.
            return Config.Equals(cfg.Config);
        }

        public object Clone()
        {
            var cfg = new LogicConfig();
            // The copy gets its own LogicServiceConfig through the copy constructor, so edits to
            // the clone's fields do not reach this instance.
            cfg.Config = (LogicServiceConfig) (Config.Clone());
            return cfg;
        }
    }

    public class LogicServiceConfig : ILogicServiceConfig, IVersionableConfig, ICloneable
    {
        public LogicServiceConfig()
        {
        }

        public LogicServiceConfig(ILogicServiceConfig cfg)
        {
            // string.Clone returns the same instance, and strings are immutable, so sharing them
            // is harmless; a null string in cfg throws NullReferenceException here.
            _revision = (string) cfg.Revision.Clone();
            _eventSink = (string) cfg.EventSink.Clone();
            _eventSource = (string) cfg.EventSource.Clone();
            _eventDatabase = (string) cfg.EventDatabase.Clone();
            _maxEventAge = cfg.MaxEventAge;
            _eventCleanupPeriod = cfg.EventCleanupPeriod;
        }

        [XmlIgnore]
        public string Revision { get { return _revision; } set { _revision = value; } }

        [XmlElement(ElementName = "event_sink", Order = 1)]
        public string EventSink { get { return _eventSink; } set { _eventSink = value; } }

        [XmlElement(ElementName = "event_source", Order = 2)]
        public string EventSource { get { return _eventSource; } set { _eventSource = value; } }

        [XmlElement(ElementName = "event_database", Order = 3)]
        public string EventDatabase { get { return _eventDatabase; } set { _eventDatabase = value; } }

        [XmlElement(ElementName = "max_event_age", Order = 4)]
        public string XmlMaxEventAge
        {
            get { return _maxEventAge.ToString(); }
            set { _maxEventAge = TimeSpan.Parse(value); }
        }

        [XmlElement(ElementName = "event_cleanup_period", Order = 5)]
        public string XmlEventCleanupPeriod
        {
            get { return _eventCleanupPeriod.ToString(); }
            set { _eventCleanupPeriod = TimeSpan.Parse(value); }
        }

        [XmlIgnore]
        public TimeSpan MaxEventAge
        {
            get { return _maxEventAge; }
            set { _maxEventAge = value; }
        }

        [XmlIgnore]
        public TimeSpan EventCleanupPeriod
        {
            get { return _eventCleanupPeriod; }
            set { _eventCleanupPeriod = value; }
        }

        public override bool Equals(object obj)
        {
            var cfg = obj as LogicServiceConfig;
            if (cfg == null)
                return false;

            // All six fields must match, including Revision even though it is never serialized; a
            // null string field on this instance throws instead of returning false.
            return _revision.Equals(cfg._revision) &&
                   _eventSink.Equals(cfg._eventSink) &&
                   _eventSource.Equals(cfg._eventSource) &&
                   _eventDatabase.Equals(cfg._eventDatabase) &&
                   _maxEventAge.Equals(cfg._maxEventAge) &&
                   _eventCleanupPeriod.Equals(cfg._eventCleanupPeriod);
        }

        /// <summary>
        /// Empty strings and zero durations are the defaults, so two new instances compare equal
        /// and serialization has values to write.
        /// </summary>
        private string _revision = "";
        private string _eventSink = "";
        private string _eventSource = "";
        private string _eventDatabase = "";
        private TimeSpan _maxEventAge = TimeSpan.Zero;
        private TimeSpan _eventCleanupPeriod = TimeSpan.Zero;

        public object Clone()
        {
            return new LogicServiceConfig(this);
        }
    }

    internal class LogicServiceConfigHelper : ConfigHelper<LogicConfig>
    {
        public LogicServiceConfigHelper(ActiveConsumerFactory consumerFactory, IAdminClientHelper adminHelper)
            : base(adminHelper.Node, consumerFactory, adminHelper.ConfigRepository)
        {
        }

        public override void GetConfig(out LogicConfig config)
        {
            base.GetConfig(out config);
        }

        public override void SetConfig(LogicConfig config, bool silently = false)
        {
            base.SetConfig(config, silently);
        }

        protected override string ConfigName { get { return CONFIG_NAME_STR; } }
        protected override int ConfigMask { get { return MASK; } }

        protected override void Convert(LogicConfig src, ref SConfigPacket dst)
        {
            using (var stream = new MemoryStream())
            {
                // BoostConfig.Serialize writes the XML into memory, and the bytes become the
                // packet's main part.
                src.Serialize(stream);
                dst.Main = new SMainConfig("text/xml", "utf-8", stream.ToArray());
            }
        }

        protected override void Convert(SConfigPacket src, out LogicConfig dst)
        {
            using (Stream stream = new MemoryStream(src.Main.Data))
            {
                // The main part's bytes are the whole XML document; deserialization rebuilds a
                // fresh LogicConfig from them.
                dst = BoostConfig.Deserialize<LogicConfig>(stream);
                stream.Close();
            }
        }

        /// <summary>
        /// This name and mask select the repository part that the base helper reads and writes.
        /// </summary>
        private const string CONFIG_NAME_STR = "NvrLogic.0";
        private const int MASK = 0x01;
    }
}
