/*
 * Serializable event data that pairs an archive with the bind operation applied to it, in public
 * mutable fields.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
	[Serializable]
	public class ArchiveBindingEventArgs : EventArgs
	{
		public IArchive Archive;
		public BindOperation Change;

		public ArchiveBindingEventArgs(IArchive archive, BindOperation change)
		{
			Archive = archive;
			Change = change;
		}
	}
}
