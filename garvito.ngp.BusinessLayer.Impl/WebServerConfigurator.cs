/*
 * Reads and writes the web server service's configuration through the ConfigHelper base and a
 * config repository resolved for the host. A packet that is read is split into its XML body, which
 * is deserialized into RawConfig, and its meta, which is cached in _meta. A write serializes
 * RawConfig back to XML and reuses that cached meta, changing only the startup type. The public
 * Config property converts between RawConfig and WebServerCfg and also starts, stops or queries
 * the service, whose running state the XML does not store. RawConfig rewrites the byte order of
 * the group Guid for its XML form.
 */
using System;
using System.Collections.Generic;
using SRawConfig = System.Collections.Generic.Dictionary<string, object>;
using garvito.ngp.BusinessLayer;
using garvito.ru.InfraServer._New;
using SDataPair = System.Collections.Generic.KeyValuePair<string, object>;
using garvito.ru.InfraServer;
using System.Xml;
using System.IO;
using garvito.ngp.Common;
using garvito.ngp.Application;
using ConfiguratorInterface;
using garvito.ngp.Common.Config;
using System.Xml.Serialization;
using ConfigRepository = garvito.ru.InfraServer._New.ConfigRepository;
using EStartupType = garvito.ru.InfraServer._New.EStartupType;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class WebServerConfigurator : ConfigHelper<RawConfig>
    {
        private const string DEFAULT_SERVICE = "HttpServer.0";

        /// <summary>
        /// Full config path; for example, host "h1" gives hosts/h1/HttpServer.0.
        /// </summary>
        private readonly string _name;
        private IAdminClientHelper _adminHelper;

        private SMetaConfig _meta;
        private object _lockThis = new object();

        public WebServerConfigurator(IAdminClientHelper adminHelper, string hostName)
            : base(adminHelper, GetRepo(adminHelper, hostName))
        {
            _name = string.Format("hosts/{0}/{1}", hostName, DEFAULT_SERVICE);
            _adminHelper = adminHelper;
        }

        /// <summary>
        /// Получить или установить конфигурацию основных параметров веб-сервера.
        /// </summary>
        public WebServerCfg Config
        {
            get
            {
                RawConfig rawConfig;
                GetConfig(out rawConfig);
                WebServerCfg cfg = Convert(rawConfig);

                // Started reflects whether the service is AdminState_online at the time of the
                // read, since Started is ignored by the XML serializer.
                cfg.Started = _adminHelper.ExecutionManager.GetStatus(ConfigCosName) == ServiceStatus.AdminState_online;
                return cfg;
            }
            set
            {
                // The config is saved first, then the service is started or stopped to match
                // Started.
                SetConfig(Convert(value));
                
                if (value.Started)
                {
                    _adminHelper.ExecutionManager.Start(ConfigCosName, false);
                }
                else
                {
                    _adminHelper.ExecutionManager.Stop(ConfigCosName, false);
                }
            }
        }

        protected override string ConfigName
        {
            get
            {
                return _name;
            }
        }

        protected override int ConfigMask
        {
            get
            {
                return 3;
            }
        }

        protected override void Convert(RawConfig src, ref SConfigPacket dst)
        {
            using (MemoryStream meStream = new MemoryStream())
            {
                src.Serialize(meStream);
                dst.Main = new SMainConfig("text/xml", "utf-8", meStream.ToArray());
            }

            // The meta sent back is the one captured by the last read, with StartupType set from
            // Active: true gives SUT_AUTO, false gives SUT_MANUAL.
            lock (_lockThis)
            {
                dst.Meta = _meta;
                dst.Meta.StartupType = src.Active ? EStartupType.SUT_AUTO : EStartupType.SUT_MANUAL;
            }
        }

        protected override void Convert(SConfigPacket src, out RawConfig dst)
        {
            lock (_lockThis)
            {
                // Cached so the next write can send the same meta back.
                _meta = src.Meta;
            }

            using (Stream stream = BlobIteratorClient.ToStream(src.Main))
            {
                dst = BoostConfig.Deserialize<RawConfig>(stream);
            }

            // Active is true only when the startup type is SUT_AUTO; any other startup type reads
            // as false.
            dst.Active = _meta.StartupType == EStartupType.SUT_AUTO;
        }

        /// <summary>
        /// The factory given to Robust looks up the host's ConfigManagement/Manager object by name
        /// and returns its repository.
        /// </summary>
        private static Robust<ConfigRepository> GetRepo(IAdminClientHelper adminHelper, string hostName)
        {
            return new Robust<ConfigRepository>(() =>
            {
                string managerName = string.Format("hosts/{0}/ConfigManagement/Manager", hostName);
                var manager = adminHelper.ResolveObject(managerName) as ConfigManager;
                return manager.ConfigRepository();
            });
        }

        private static WebServerCfg Convert(RawConfig src)
        {
            return new WebServerCfg
                    {
                        Started = src.Started,
                        Active = src.Active,
                        Port = src.Port,
                        Prefix = src.Prefix,
                        StreamsLimit = src.StreamsLimit,
                        MaxDelayInSecond = src.MaxDelayInSecond,
                        User = src.User,
                        Password = src.Password,
                        Group = src.Group
                    };
        }

        private static RawConfig Convert(WebServerCfg src)
        {
            var rawCfg = new RawConfig
                {
                    Started = src.Started,
                    Active = src.Active,
                    Port = src.Port,
                    Prefix = src.Prefix,
                    StreamsLimit = src.StreamsLimit,
                    MaxDelayInSecond = src.MaxDelayInSecond,
                    User = src.User,
                    Password = src.Password,
                    Group = src.Group
                };

            // Null strings are stored as string.Empty, so a WebServerCfg with no prefix, user or
            // password still serializes all three elements.
            if (rawCfg.Prefix == null)
            {
                rawCfg.Prefix = string.Empty;
            }

            if (rawCfg.User == null)
            {
                rawCfg.User = string.Empty;
            }

            if (rawCfg.Password == null)
            {
                rawCfg.Password = string.Empty;
            }

            return rawCfg;
        }
    }

    public class RawConfig : BoostConfig, ICloneable, IVersionableConfig
    {
        [XmlIgnore]
        public string Revision { get; set; }
        // Общие настройки обрабатываются сервером Infra.
        [XmlIgnore]
        public bool Started;
        [XmlIgnore]
        public bool Active;

        // Основные настройки.
        [XmlElement("port")]
        public int Port;
        [XmlElement("prefix")]
        public string Prefix;

        // Дополнительные настройки.
        [XmlElement("streams_limit")]
        public int StreamsLimit;
        [XmlElement("max_seconds_delay")]
        public int MaxDelayInSecond;

        // Аутентификация.
        [XmlElement("user")]
        public string User;
        [XmlElement("password")]
        public string Password;

        /// <summary>
        /// Kept in Guid.ToByteArray order in memory and reaches the XML only through XmlGroup.
        /// </summary>
        [XmlIgnore]
        public Guid Group;

        /// <summary>
        /// Applies the same byte swap on get and set; the swap is its own inverse, so a Group
        /// written out and read back is unchanged.
        /// </summary>
        [XmlElement("group")]
        public Guid XmlGroup
        {
            get
            {
                return Convert(Group);
            }
            set
            {
                Group = Convert(value);
            }
        }

        /// <summary>
        /// Copies every field except Revision.
        /// </summary>
        public object Clone()
        {
            return new RawConfig
                {
                    Started = Started,
                    Active = Active,
                    Port = Port,
                    Prefix = Prefix,
                    StreamsLimit = StreamsLimit,
                    MaxDelayInSecond = MaxDelayInSecond,
                    User = User,
                    Password = Password,
                    Group = Group
                };
        }

        /// <summary>
        /// Reverses the byte order within the first three Guid fields (4, 2 and 2 bytes) of
        /// ToByteArray's output: bytes 00 11 22 33 44 55 66 77 become 33 22 11 00 55 44 77 66, and
        /// the last eight bytes stay as they are.
        /// </summary>
        private Guid Convert(Guid value)
        {
            byte[] guid = value.ToByteArray();

            Swap(ref guid[0], ref guid[3]);
            Swap(ref guid[1], ref guid[2]);
            Swap(ref guid[4], ref guid[5]);
            Swap(ref guid[6], ref guid[7]);

            return new Guid(guid);
        }

        void Swap<T>(ref T l, ref T r)
        {
            T tmp = l;
            l = r;
            r = tmp;
        }
    }
}
