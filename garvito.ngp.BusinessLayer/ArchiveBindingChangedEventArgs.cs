/*
 * Event data pairing an archive with the bind operation applied to it; both are public fields, so
 * handlers can read or overwrite them.
 */
using System;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Archive;

namespace garvito.ngp.BusinessLayer
{
    public class ArchiveBindingChangedEventArgs:EventArgs
    {
        public IArchive Archive;
        public BindOperation Change;
        public ArchiveBindingChangedEventArgs(IArchive archive, BindOperation change)
        {
            Archive = archive;
            Change = change;
        }
        
    }
}
