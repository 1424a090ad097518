/*
 * The archive and replication API that 044's ArchiveImpl/ and EmbeddedStorage implement and that 043, 044 and
 * 049 name: members as those implementations hold them public and their callers reach them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace garvito.ngp.BusinessLayer.Archive
{
    /// <summary>A place recorded media are read from: an archive or a device's own storage.</summary>
    public interface IArchiveDataSource : IFriendlyNamedComponent
    {
        IEnumerable<string> GetAllChannels();
    }

    /// <summary>An archive whose recordings can be replicated to another.</summary>
    public interface IReplicationSource : IArchiveDataSource, IActivatedComponent
    {
        IEnumerable<IVideoComponent> GetAllSourceComponent();
        IEnumerable<IVideoComponent> GetSourceComponentBy(IArchiveBinding binding);
    }

    public interface IVolumeCollection : ICollection<RemoteFile>
    {
        event EventHandler CollectionChanged;
        void Rebuild(RemoteFile item);
    }

    public interface IArchive : IArchiveDataSource, IReplicationSource, IPermissionsHolder
    {
        event EventHandler UpdateConfigurationStarted;
        event EventHandler UpdateConfigurationFinished;
        event EventHandler<ArchiveBindingEventArgs> BindingAddedToConfiguration;
        event EventHandler<ArchiveBindingEventArgs> BindingAddedToCollection;
        event EventHandler<ArchiveBindingEventArgs> BindingRemovedFromConfiguration;
        event EventHandler<ArchiveBindingEventArgs> BindingRemovedFromCollection;
        event EventHandler<DiscardedSamplesEventArgs> DiscardedSamplesPercentageChanged;
        event EventHandler<VolumeHealthEventArgs> VolumeHealthChanged;
        event EventHandler<ArchiveRecordStateEventArgs> RecordStateChanged;

        IHost Host { get; }
        IEnumerable<int> GetSupportedKeyFrameOnlyCodecs();
        bool IsFailoverMode { get; }
        EStorageType StorageType { get; }
        RemoteFile TempVolume { get; set; }
        IVolumeCollection VolumeFiles { get; }
        ArchiveState CurrentRecordState { get; }
        bool IsModified { get; }
        Color DisplayColor { get; }
        ulong DepthRestriction { get; set; }
        ulong FlushTimeout { get; set; }
        bool Enabled { get; }
        VolumeInformation.RecordingInformation RecordingInformation { get; }
        VolumeInformation.RecordingInformation GetRecordingInformation(bool updateCache);
        IArchiveBindingFactory CreateFactory();
        void QueryVolumeStatus(RemoteFile volume, out VolumeInformation.VolumeStatus status, out double space);
        IEnumerable<VolumeStatusInformation> QueryVolumesStatuses(IEnumerable<RemoteFile> remoteFiles);
        void FormatVolume(RemoteFile remoteFile);
        void ReopenVolume(RemoteFile remoteFile);
        void MountVolume(RemoteFile remoteFile);
        void CloseVolume(RemoteFile remoteFile);
        int PercentageOfDiscardedSamples();
        void AddBinding(IArchiveBinding binding, bool replace = false);
        void RemoveBinding(IArchiveBinding binding);
        IEnumerable<T> GetBindings<T>(string bindingName) where T : IArchiveBinding;
        T GetBinding<T>(string bindingName) where T : IArchiveBinding;
        IEnumerable<IArchiveBinding> GetAllBindings();
        IEnumerable<T> GetAllBindingsBy<T>() where T : IArchiveBinding;
        void RemoveInterval(string camera, TimeRange interval);
        bool HasMaskSamples(string camera);
        bool HasVMDASamples(string camera);
        void Save();
    }

    /// <summary>A camera's channels written to an archive.</summary>
    public interface IArchiveBinding : IDisposable
    {
        event EventHandler<ArchiveStateEventArgs> StateChanged;
        event EventHandler IsModifiedChanged;
        event EventHandler BindingUpdated;

        string Name { get; }
        IArchive Archive { get; }
        bool IsModified { get; }
        float MaximumFramerate { get; set; }
        bool UseKeyFramesOnly { get; set; }
        ArchiveWriteMode WriteMode { get; set; }
        uint BufferingTime { get; set; }
        ulong Depth { get; set; }
        IEnumerable<string> AccessPoints { get; }
        IEnumerable<string> MaskAccessPoints { get; }
        IEnumerable<string> VmdaAccessPoints { get; }
        IEnumerable<string> OriginAccessPoints { get; }
        IEnumerable<KeyValuePair<string, string>> VmdaStorageAccessPoints { get; }
        IEnumerable<KeyValuePair<string, string>> VideoStorageAccessPoints { get; }
        IEnumerable<KeyValuePair<string, string>> AudioStorageAccessPoints { get; }
        IEnumerable<KeyValuePair<string, string>> StorageAccessPoints { get; }
        string GetOriginAccessPoint(string accessPoint);
        ArchiveState CurrentState { get; }
        bool IsOnline { get; }
        void AddChannel(string channelAccessPoint);
        void RemoveChannel(string channelAccessPoint);
    }

    public interface IStorageArchiveBinding : IArchiveBinding { }

    /// <summary>How a replication (or the offline analytics that follow it) goes.</summary>
    public enum ReplicationState
    {
        RS_DISABLED, RS_START, RS_FINISHED, RS_ERROR,
        NO_OFFLINE_ANALITYCS, Idle, Starting, Updating, Stopped, ROS_COMPLETE
    }

    public interface IReplicationArchiveBinding : IArchiveBinding
    {
        event EventHandler<OfflineAnalyticsStateChangeEventArgs> OfflineAnalyticsStateChange;
        string SourceArchiveName { get; }
        IEnumerable<IVmdaSource> OfflineAnaliticsVmdaSources { get; }
        ReplicationState OfflineAnalyticsState { get; }
        bool IsReplicationInProgress { get; }
        void StartReplication(DateTime beginTime, DateTime endTime);
        void StopBackupSources();
        IReplicationProgressTracker CreateReplicationTracker();
        IReplicationProgressTracker CreateOfflineAnalyticsProgressTracker();
        void StartReplicationAndOfflineAnalytics();
        void StartReplicationAndOfflineAnalytics(DateTime beginTime, DateTime endTime);
        void StopReplicationAndOfflineAnalytics(bool isPlanned);
    }

    public interface IArchiveBindingFactory
    {
        IStorageArchiveBinding CreateStorageArchiveBinding(string bindingName, IEnumerable<string> accessPoints, ArchiveWriteMode writeMode);
        IReplicationArchiveBinding CreateReplicationArchiveBinding(string bindingName, string sourceStorage, IEnumerable<string> accessPoints, ArchiveWriteMode writeMode);
    }

    public interface IReplicationProgressTracker : IDisposable
    {
        event EventHandler<ReplicationProgressEventArgs> Progress;
        event EventHandler<ReplicationExceptionEventArgs> Error;
        void Start(bool ignoreEventsUntilOfflineAnalyticsStart);
        void Start(DateTime beginTime, DateTime endTime, bool noUsed);
        void Stop();
        void ResendProgressEvents();
    }

    public class ReplicationProgressEventArgs : EventArgs
    {
        public ReplicationProgressEventArgs(int percent, EImportProgressStatus status, DateTime startTime,
            DateTime replicationPosition, DateTime analyticsPosition, TimeSpan? timeLeft = null, TimeSpan? total = null)
        {
            Percent = percent;
            Status = status;
            StartTime = startTime;
            ReplicationPosition = replicationPosition;
            AnalyticsPosition = analyticsPosition;
            TimeLeft = timeLeft;
            Total = total;
        }

        public int Percent { get; private set; }
        public EImportProgressStatus Status { get; private set; }
        public DateTime StartTime { get; private set; }
        public DateTime ReplicationPosition { get; private set; }
        public DateTime AnalyticsPosition { get; private set; }
        public TimeSpan? TimeLeft { get; private set; }
        public TimeSpan? Total { get; private set; }
    }

    public class ReplicationExceptionEventArgs : EventArgs
    {
        public ReplicationExceptionEventArgs(Exception error) { Error = error; }
        public Exception Error { get; private set; }
    }

    public class VolumeHealthEventArgs : EventArgs
    {
        /// <summary>The health of a volume (its path) of an archive, as the archive's event tells it.</summary>
        public VolumeHealthEventArgs(string timestamp, string archiveName, string volume, VolumeInformation.VolumeHealthCase health)
        {
            Timestamp = timestamp;
            ArchiveName = archiveName;
            Volume = volume;
            Health = health;
        }

        public string Timestamp { get; private set; }
        public string ArchiveName { get; private set; }
        public string Volume { get; private set; }
        public VolumeInformation.VolumeHealthCase Health { get; private set; }
    }

    /// <summary>What is known of an archive's volumes and recordings.</summary>
    public static class VolumeInformation
    {
        public enum VolumeHealthCase
        {
            Any, AVAILABLE_OR_LOCAL, READ_ONLY, NOT_EXIST, VHC_GOOD, VHC_OBSOLETE, VHC_CRITICAL
        }

        public enum VolumeStatus { Unknown, NotFound, Inactive, Perm, Cycl, Init, Format, FormatInterrupted }

        /// <summary>How much an archive holds and over what time.</summary>
        public class RecordingInformation
        {
            public RecordingInformation(long recordingSize, long recordingRate, long systemSize, long capacity, long lastUpdate)
            {
                RecordingSize = recordingSize;
                RecordingRate = recordingRate;
                SystemSize = systemSize;
                Capacity = capacity;
                LastUpdate = lastUpdate;
            }

            public long RecordingSize { get; private set; }
            public long RecordingRate { get; private set; }
            public long SystemSize { get; private set; }
            public long Capacity { get; private set; }
            public long LastUpdate { get; private set; }
        }
    }
}
