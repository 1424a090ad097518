using System;
using lorvivio.Utility;

namespace lorvivio.Domain.Replication
{
    /// <summary>
    /// The progress of an import job as 'replication progress' answers it: its state, percent and
    /// positions, times in seconds since 1970 as the start request gives them, and the archive's fill.
    /// </summary>
    class ReplicationProgressModel
    {
        private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        public ReplicationProgressModel(ImportProgressInfo info)
        {
            State = info.State;
            Percent = info.Percent;
            StartTime = toTimeStamp(info.StartTime);
            ReplicationPosition = toTimeStamp(info.ReplicationPosition);
            AnalyticsPosition = toTimeStamp(info.AnalyticsPosition);
            if (info.RecordingInformation != null)
            {
                RecordingSize = info.RecordingInformation.RecordingSize;
                SystemSize = info.RecordingInformation.SystemSize;
                Capacity = info.RecordingInformation.Capacity;
            }
        }

        public EImportState State { get; private set; }
        public int Percent { get; private set; }
        public long StartTime { get; private set; }
        public long ReplicationPosition { get; private set; }
        public long AnalyticsPosition { get; private set; }
        public long RecordingSize { get; private set; }
        public long SystemSize { get; private set; }
        public long Capacity { get; private set; }

        private static long toTimeStamp(DateTime time)
        {
            return time <= EPOCH ? 0 : (long)(time - EPOCH).TotalSeconds;
        }
    }
}
