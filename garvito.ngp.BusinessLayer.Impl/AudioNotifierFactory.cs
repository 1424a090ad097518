/*
 * Builds and saves the units behind a host audio notifier. Reading CreateParameters creates an
 * audio monitor unit, a multi-player unit holding one lazily built file player, and an activator
 * unit over both, then returns all three as editable settings. Create saves the player and monitor
 * units, disabling both first when the file player has no audio file set. CreateParameters must be
 * read before either Create overload, because it is the only place the unit fields are assigned.
 */
using System;
using System.Linq;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using ConfiguratorInterface;
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class AudioNotifierFactory : IConfigurableFactoryMethod
    {
        private readonly Host _host;
        private MultiPlayerUnit _playerUnit;
        private AudioMonitorUnit _monitorUnit;
        private HostAudioActivatorUnit _activatorUnit;

        public AudioNotifierFactory(Host host)
        {
            _host = host;
        }

        public string Name { get; set; }
        public string Id { get; set; }
        public string ServerId { get; set; }

        public ISettings CreateParameters
        {
            get
            {
                string playerAccessPoint = string.Format("{0}/StateControl", _host.CreateUid(Common.GlobalConsts.AVI_FILE_PLAYER));
                string monitorUid = _host.CreateUid(Common.GlobalConsts.AUDIO_MONITOR);
                // The monitor's audio source is the player's StateControl access point with its
                // access point part replaced by SourceEndpoint.audio.
                string audioSource =
                    Common.ObjectName.Parse(playerAccessPoint).
                        ReplaceAccessPoint("SourceEndpoint.audio").ToString();
                _monitorUnit = new AudioMonitorUnit(_host.AdminHelper, monitorUid, audioSource, "No");
                _playerUnit = new MultiPlayerUnit(_host.AdminHelper, _monitorUnit.GetUid(), _host.MainEventChannelAccessPoint);
                _playerUnit.Players.Add(new Common.Lazy<AVIFilePlayerUnit>(() => new AVIFilePlayerUnit(_host.AdminHelper, playerAccessPoint, _monitorUnit.GetUid(), _host.MainEventChannelAccessPoint, true)));
                _activatorUnit = new HostAudioActivatorUnit(_playerUnit, _monitorUnit);
                // The monitor takes its play mode from the activator, so both start with the same
                // value.
                _monitorUnit.playMode = _activatorUnit.PlayMode;
                return new Settings(_activatorUnit, _monitorUnit, _playerUnit);
            }
        }

        public void Create()
        {
            // Reading Value builds the file player if it has not been built yet; First() cannot
            // fail here because CreateParameters always adds one player.
            if (string.IsNullOrEmpty(_playerUnit.Players.First().Value.AudioFile))
            {
                _playerUnit.Enabled = false;
                _monitorUnit.Enabled = false;
            }

            _playerUnit.Save();
            _monitorUnit.Save();
        }

        public void Create(ComponentCreationParameters callback)
        {
            // The callback receives the activator unit, registered as IHostSpeaker, before
            // anything is saved.
            if (callback != null)
                callback(new ComponentCreationParametersImpl(_activatorUnit, typeof(IHostSpeaker)));
            Create();
        }

        public UnitCreationFlags CreationFlags { get { return UnitCreationFlags.PersistAfterCreation; } }
    }
}
