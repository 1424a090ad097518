/*
 * Event data holding the VmdaName string and an integer track id, both readonly after
 * construction.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
    public class TrackChangedEventArgs : EventArgs
    {
        public readonly string VmdaName;
        public readonly int TrackId;

        public TrackChangedEventArgs(string vmdaName, int trackId)
        {
            this.VmdaName = vmdaName; TrackId = trackId;
        }
    }
}
