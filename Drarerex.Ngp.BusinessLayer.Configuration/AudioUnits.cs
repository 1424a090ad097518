/*
 * The units of the sound a speaker or a host's audio monitor plays on an alarm: the activator units that 044's
 * audio notifiers show as one set of settings over the speaker (or monitor) and the multi-player of its files.
 * Written from 044's callers (AudioNotifier, HostAudioNotifier, AudioNotifierFactory).
 */
using System.ComponentModel;
using ConfiguratorInterface;

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel
{
    using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;

    /// <summary>
    /// Whether the sink's players run: its Enabled is the multi-player's. It has no object of its own in the
    /// repository: Load and Save reach the sink's unit and the player's.
    /// </summary>
    public class ActivatorUnit : BaseUnit
    {
        private readonly BaseUnit _sink;
        private readonly MultiPlayerUnit _player;

        public ActivatorUnit(BaseUnit sink, MultiPlayerUnit player) : base(sink.Id)
        {
            _sink = sink;
            _player = player;
        }

        public override bool Enabled
        {
            get { return _player.Enabled; }
            set { _player.Enabled = value; SetDirty(); }
        }

        public override void Load() { _sink.Load(); _player.Load(); }

        public override void Save()
        {
            if (_player.IsDirty) _player.Save();
            base.Save();
        }

        public void OnDisposing() { _player.Dispose(); }
    }

    /// <summary>The host's audio monitor: it plays the alarm files itself (Core) or streams them from its players (Stream).</summary>
    public class HostAudioActivatorUnit : ActivatorUnit
    {
        public enum SpeakModeEnum { Core, Stream }

        private readonly AudioMonitorUnit _monitor;

        public HostAudioActivatorUnit(MultiPlayerUnit player, AudioMonitorUnit monitor) : base(monitor, player) { _monitor = monitor; }

        /// <summary>Kept in the monitor's values.</summary>
        public SpeakModeEnum CurrentSpeakMode
        {
            get { return _monitor.SpeakMode; }
            set { _monitor.SpeakMode = value; SetDirty(); }
        }

        [Browsable(false)]
        public SpeakModeEnum PlayMode { get { return CurrentSpeakMode; } }

        public override void Save()
        {
            if (_monitor.IsDirty) _monitor.Save();
            base.Save();
        }
    }
}
