/*
 * Contract for an archive on a host. It lists attached cameras and volume files, adds and removes
 * cameras, and formats, reopens, closes or queries volumes. Size and workload are read through
 * properties and GetWorkloadState. Its events report display-name changes, camera attach and
 * detach, workload changes and file errors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Drarerex.Ngp.BusinessLayer;

namespace garvito.ngp.BusinessLayer
{
	public interface IArchive : INamedComponent
	{
		IHost Host { get; }
		string DisplayName { get; set; }
		Color DisplayColor { get; }
		IEnumerable<ICamera> Cameras { get; }

		System.Collections.Generic.ICollection<RemoteFile> VolumeFiles { get; }
        /// <summary>
        /// Возвращает [в выходных параметрах] статус и размер какого-то тома.
        /// </summary>
        void QueryVolumeStatus(RemoteFile volume, out VolumeStatus status, out double space);

		bool IsSizeReadOnly { get; }
		int SizeInMegabytes { get; }

        void AddCamera(ICamera camera);
        void RemoveCamera(ICamera camera);
        void FormatVolume(RemoteFile volume);
        void ReopenVolume(RemoteFile volume);
        void CloseVolume(RemoteFile volume);

		WorkloadState GetWorkloadState();

		event EventHandler<EventArgs> DisplayNameChanged;

		event EventHandler<CameraStoreEventArgs> CameraAttached;
		event EventHandler<CameraStoreEventArgs> CameraDetached;

		event EventHandler<WorkloadEventArgs> WorkloadChanged;

		/// <summary>
		/// The signature uses plain EventArgs, so handlers receive no FileErrorArgs fields unless
		/// they cast.
		/// </summary>
		event EventHandler<EventArgs> OnFileError;
	}
}
