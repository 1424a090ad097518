using System;
using System.Collections.Generic;
using garvito.ngp.BusinessLayer.Archive;

namespace garvito.ngp.BusinessLayer
{
    ////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Represents a source to monitor binding.
    /// </summary>
    public interface ISourceToMonitorBinding : IDisposable
	{
		void SetPortParams(object portParams);

        void SelectArchive(IArchiveDataSource archive);
        void SelectArchives(IEnumerable<IArchiveDataSource> archives);

		/// <summary>
		/// Get viewport index assotiated with binding.
		/// </summary>
		int ViewPort
		{
			get;
		}

		void ConnectLive();
	}

    ////////////////////////////////////////////////////////////////////////////////
}
