/*
 * Reads the history of one VMDA track across one or more archives. The constructor looks, in each
 * archive, for a storage source for the VMDA source's live address and collects each match's
 * stringified object reference. It throws StorageNotFound if none is found. GetTrackHistory hands
 * all collected references to the monitor and copies each returned frame's timestamp and box edges
 * into a FrameInfo.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using garvito.ngp.Common;
using garvito.ngp.mmss.Monitor;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl;


namespace garvito.ngp.BusinessLayer.Impl
{
    internal class VMDATrackHistoryReader : IVmdaTrackHistoryReader
    {
        private IMonitorContainer _monitor;
        private IList<IArchiveDataSource> _archives;
        private VmdaSource _vmdaSource;
        private IList<string> _vmdaIORs = new List<string>();

        /// <summary>
        /// The single-archive form wraps the archive in a one-element array.
        /// </summary>
        public VMDATrackHistoryReader(IMonitorContainer monitor, IArchiveDataSource archive, IVmdaSource vmdaSource)
            : this(monitor, new[] { archive }, vmdaSource)
        {
        }

        public VMDATrackHistoryReader(IMonitorContainer monitor, IEnumerable<IArchiveDataSource> archives, IVmdaSource vmdaSource)
        {
            _monitor = monitor;
            _archives = new List<IArchiveDataSource>(archives);
            _vmdaSource = GuardBl.ArgumentNotNull(vmdaSource, "vmdaSource") as VmdaSource;

            if (!Init())
            {
                throw new StorageNotFound();
            }
        }

        public IList<IArchiveDataSource> Archives
        {
            get { return _archives; }
        }

        public IVmdaSource VmdaSource
        {
            get { return _vmdaSource; }
        }

        public List<FrameInfo> GetTrackHistory(uint trackId, DateTime startingPoint)
        {
            TrackFrame[] trackFrames = null;
            // The monitor fills trackFrames through the ref argument; the reference array and its
            // count are passed side by side.
            _monitor.GetTrackHistoryByIOR(_vmdaIORs.ToArray(), _vmdaIORs.Count, trackId, startingPoint, ref trackFrames);

            List<FrameInfo> result = new List<FrameInfo>();
            foreach (TrackFrame tf in trackFrames)
            {
                FrameInfo fi;
                fi.frameTime = tf.TimestampQword;
                fi.left = tf.Left;
                fi.top = tf.Top;
                fi.right = tf.Right;
                fi.bottom = tf.Bottom;

                result.Add(fi);
            }

            return result;
        }

        private bool Init()
        {
            foreach (var archive in _archives)
            {
                // Each archive goes through GuardBl.ArgumentNotNull and is cast to
                // IArchiveDataSourceImpl before its storage source is looked up.
                var arch = GuardBl.ArgumentNotNull(archive, "archive") as IArchiveDataSourceImpl;

                Robust<garvito.ru.MMSS.StorageSource> storageSource;
                if (arch.TryGetStorageSource(_vmdaSource.LiveAddress, out storageSource))
                {
                    storageSource.ExecuteMethod(
                        delegate(garvito.ru.MMSS.StorageSource s)
                        {
                            _vmdaIORs.Add(omg.org.CORBA.OrbServices.GetSingleton().object_to_string(s));
                        },
                        delegate(Exception e) 
                        {
                            // A NullReferenceException during lookup becomes StorageNotFound;
                            // other errors propagate out of the constructor.
                            if (e is NullReferenceException)
                            {
                                throw new StorageNotFound(e.Message);
                            }
                            else
                            {
                                throw e;
                            }
                        });
                }
            }

            // Archives without a matching storage source are skipped; the reader is usable when at
            // least one reference was collected.
            return (_vmdaIORs.Count > 0);
        }

    }
}
