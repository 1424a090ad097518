/*
 * The typed units of the objects 044 creates and configures: each is the view of one object's packet in the
 * configuration repository (its values through BaseUnit), with the constructors and members 044's core and
 * 049 call. The registry (UnitTypeRegistry) maps their type names to these classes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ConfiguratorInterface;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo;

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl
{
    /// <summary>What the configuration model asks of the licence checker (044's LicenseRestrictionChecker).</summary>
    public interface ILicenseRestrictionCheckerInternal { }

    public partial class NTPServiceUnit : NgpApplicationUnit
    {
        public NTPServiceUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }
        /// <summary>The time synchronizer of the host the helper serves.</summary>
        public NTPServiceUnit(IAdminClientHelper adminHelper, bool isNew)
            : this("hosts/" + adminHelper.HostName + "/TimeSynchronizer.0/TimeSynchronizer", adminHelper, isNew) { }
    }

    /// <summary>A unit of an application object (a service the server runs), known to the registry by type name.</summary>
    public abstract partial class NgpApplicationUnit : BaseUnit
    {
        protected NgpApplicationUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }

        /// <summary>The type name the registry gives the unit class T.</summary>
        public static string GetNgpType<T>() where T : NgpApplicationUnit
        {
            return RepositoryManager.Get().UnitTypeRegistry.GetTypeName(typeof(T));
        }

        /// <summary>A device served by the generic driver (its settings are the driver's own, read remotely).</summary>
        public virtual bool IsGenericDevice() { return false; }

        /// <summary>The object that starts this one: the application part of its name.</summary>
        public string GetLauncherID() { return garvito.ngp.Common.ObjectName.Parse(Id).FederalApplicationName; }
    }
}

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel
{
    using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;

    /// <summary>A unit of an object that is named and kept in the repository and needs nothing else to load.</summary>
    public abstract class ServiceUnit : NgpApplicationUnit
    {
        protected ServiceUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }
    }

    public partial class VideoDecoderUnit : ServiceUnit
    {
        public VideoDecoderUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }
        public VideoDecoderUnit(IAdminHelper adminHelper, string id, bool isNew) : this(id, adminHelper, isNew) { }
    }

    public partial class AudioDecoderUnit : ServiceUnit
    {
        public AudioDecoderUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }
        public AudioDecoderUnit(IAdminHelper adminHelper, string id, bool isNew) : this(id, adminHelper, isNew) { }
    }

    public class MMExportAgentUnit : ServiceUnit
    {
        public MMExportAgentUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }
    }

    public partial class MailNotifierUnit : ServiceUnit
    {
        public MailNotifierUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }
        public MailNotifierUnit(IAdminHelper adminHelper, string id, bool isNew) : this(id, adminHelper, isNew) { }
    }

    public partial class GsmNotifierUnit : ServiceUnit
    {
        public GsmNotifierUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }
        public GsmNotifierUnit(IDictionary<string, string> gsmModemPorts, IEnumerable<string> serialPorts, IAdminHelper adminHelper, string id, bool isNew)
            : this(id, adminHelper, isNew) { UpdateGsmPorts(gsmModemPorts, serialPorts); }
    }

    public partial class OfflineAnalyticsUnit : ServiceUnit
    {
        public OfflineAnalyticsUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }
        public OfflineAnalyticsUnit(IAdminHelper adminHelper, string id, bool isNew) : this(id, adminHelper, isNew) { }
    }

    public class ObjectSearcherUnit : ServiceUnit
    {
        public ObjectSearcherUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }
        public ObjectSearcherUnit(string id, IAdminHelper adminHelper) : this(id, adminHelper, false) { }
    }

    public partial class RealtimeRecognizerUnit : ServiceUnit
    {
        public RealtimeRecognizerUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }
        public RealtimeRecognizerUnit(string id, IAdminHelper adminHelper) : this(id, adminHelper, false) { }
    }

    public partial class RealtimeRecognizerExternalUnit : ServiceUnit
    {
        public RealtimeRecognizerExternalUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }
    }

    public class AudioMonitorUnit : ServiceUnit
    {
        public AudioMonitorUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }
        public AudioMonitorUnit(IAdminHelper adminHelper, string id) : this(id, adminHelper, false) { }
        public AudioMonitorUnit(IAdminHelper adminHelper, string id, string audioSource, string defaultAudio) : this(id, adminHelper, true)
        {
            AudioSource = audioSource;
            DefaultAudio = defaultAudio;
        }
        public string AudioSource { get { return GetValue("AudioSource", string.Empty); } set { SetValue("AudioSource", value); } }
        public string DefaultAudio { get { return GetValue("DefaultAudio", string.Empty); } set { SetValue("DefaultAudio", value); } }
        public int Volume { get { return GetValue("Volume", 100); } set { SetValue("Volume", value); } }
        [Browsable(false)]
        public HostAudioActivatorUnit.SpeakModeEnum SpeakMode { get { return GetValue("SpeakMode", HostAudioActivatorUnit.SpeakModeEnum.Core); } set { SetValue("SpeakMode", value); } }
        /// <summary>How the monitor plays, as its activator had it when the notifier was made.</summary>
        public HostAudioActivatorUnit.SpeakModeEnum playMode;
    }

    public partial class VmdaDatabaseUnit : ServiceUnit
    {
        public VmdaDatabaseUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }
        public VmdaDatabaseUnit(string id, TradingHelper tradingHelper, IAdminHelper adminHelper, bool isNew) : this(id, adminHelper, isNew) { }
    }

    /// <summary>
    /// The node's web server: its settings are the elements of the boost archive the server reads (as 044's
    /// WebServerConfigurator writes it).
    /// </summary>
    public class WebServerUnit : ServiceUnit
    {
        public WebServerUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }
        public WebServerUnit(string id, TradingHelper tradingHelper, IAdminHelper adminHelper, bool isNew) : this(id, adminHelper, isNew) { }

        public int Port { get { return GetValue("port", 0); } set { SetValue("port", value); } }
        public string Prefix { get { return GetValue("prefix", string.Empty); } set { SetValue("prefix", value); } }
        public int StreamsLimit { get { return GetValue("streams_limit", 0); } set { SetValue("streams_limit", value); } }
        public int MaxDelayInSecond { get { return GetValue("max_seconds_delay", 0); } set { SetValue("max_seconds_delay", value); } }
        public string User { get { return GetValue("user", string.Empty); } set { SetValue("user", value); } }
        public string Password { get { return GetValue("password", string.Empty); } set { SetValue("password", value); } }

        internal override System.Xml.Linq.XElement ToXml()
        {
            return new System.Xml.Linq.XElement("boost_serialization", new System.Xml.Linq.XAttribute("signature", "serialization::archive"),
                new System.Xml.Linq.XAttribute("version", "14"), System.Linq.Enumerable.Select(Values, v => new System.Xml.Linq.XElement(v.Key, v.Value)));
        }
    }
}
