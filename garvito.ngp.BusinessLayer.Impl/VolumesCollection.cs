/*
 * Mirrors an Archive's volumes in a local list and pushes every change to the archive as well.
 * Volumes count as the same when their Path strings are equal.
 */
using System;
using garvito.ngp.BusinessLayer.Impl;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class VolumesCollection : ICollection<RemoteFile>
    {
        List<RemoteFile> _volumes;
        Archive _archive;

        public VolumesCollection(IEnumerable<RemoteFile> volumes, Archive archive)
        {
            // The initial volumes are only copied into the list, not added to the archive.
            _volumes = new List<RemoteFile>(volumes);
            _archive = archive;
        }

        #region ICollection<RemoteFile> Members

        public void Add(RemoteFile item)
        {
            if (!this.Contains(item))
            {
                // The archive is updated before the list, so if AddVolume throws the list stays
                // unchanged.
                _archive.AddVolume(item);
                _volumes.Add(item);
            }
        }

        public void Clear()
        {
            if (_volumes.Count > 0)
            {
                _volumes.Clear();
                // Skipped when the list is already empty, so RemoveAllVolumes is not called then.
                _archive.RemoveAllVolumes();
            }
        }

        public bool Contains(RemoteFile item)
        {
            string path = item.Path;
            foreach (var vol in _volumes)
            {
                // String == compares ordinally, so paths that differ only in case count as
                // different volumes.
                if (vol.Path == path)
                {
                    return true;
                }
            }

            return false;
        }

        public void CopyTo(RemoteFile[] array, int arrayIndex)
        {
            _volumes.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _volumes.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(RemoteFile item)
        {
            if (this.Contains(item))
            {
                _volumes.Remove(item);
                _archive.RemoveVolume(item);

                return true;
            }
            return false;
        }

        #endregion

        #region IEnumerable<RemoteFile> Members

        public IEnumerator<RemoteFile> GetEnumerator()
        {
            return _volumes.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _volumes.GetEnumerator();
        }

        #endregion
    }
}
