/*
 * Defines the event-argument types the archive layer hands to subscribers, plus a snapshot of a
 * storage volume's status. Each args class takes its payload in the constructor and exposes it
 * through a getter or a private setter. The two archive state classes instead use public fields,
 * which stay writable after construction.
 */
using System;
using Drarerex.Ngp.BusinessLayer.Configuration;
using garvito.ru.Audit;
using garvito.ngp.Common;
using garvito.ngp.BusinessLayer.Archive;

namespace garvito.ngp.BusinessLayer
{
	namespace Archive
	{
		public class ArchiveBindingEventArgs : EventArgs
		{
			public IArchiveBinding Binding { get; private set; }
			public ArchiveBindingEventArgs(IArchiveBinding binding)
			{
				this.Binding = binding;
			}
		}

		/// <summary>
		/// CameraStoreEventArgs passed to subscribers
		/// to notify about the external camera discovery event
		/// </summary>
		public class CameraStoreEventArgs : EventArgs
		{
			private IVideoComponent _camera;
			/// <summary>
			/// Class constructor.
			/// </summary>
			/// <param name="camera">External camera.</param>
			public CameraStoreEventArgs(IVideoComponent camera)
			{
				_camera = camera;
			}

			/// <summary>
			/// Property that returns external camera.
			/// </summary>
			public IVideoComponent Camera
			{
				get
				{
					return _camera;
				}
			}
		}

		/// <summary>
		/// Arguments for the archive player's event ondiscarded samples
		/// </summary>
		public class DiscardedSamplesEventArgs : EventArgs
		{
			/// <summary>
			/// Passed through unchanged; the constructor does no range check, so nothing here keeps
			/// it within 0 to 100.
			/// </summary>
			private int _percents;

			public DiscardedSamplesEventArgs(int percents)
			{
				_percents = percents;
			}

			/// <summary>
			/// Percents of discarded samples
			/// </summary>
			public int Percents
			{
				get { return _percents; }
			}
		}

		public class ArchiveStateEventArgs : EventArgs
		{
			/// <summary>
			/// A public field, unlike the property-backed args above, so it can still be reassigned
			/// after construction.
			/// </summary>
			public ArchiveState State;

			public ArchiveStateEventArgs(ArchiveState state)
			{
				this.State = state;
			}
		}

		public class ArchiveRecordStateEventArgs : EventArgs
		{
			public string Archive;
			public ArchiveState State;

			public ArchiveRecordStateEventArgs(string archive, ArchiveState state)
			{
				this.Archive = archive;
				this.State = state;
			}
		}

		public class OfflineAnalyticsStateChangeEventArgs : EventArgs
		{
			public OfflineAnalyticsStateChangeEventArgs(EOfflineAnalyticsState state)
			{
				State = state;
			}

			public EOfflineAnalyticsState State { get; private set; }
		}

		/// <summary>
		/// Both constructors chain to this() so that every auto-property starts at its default
		/// before any is assigned; the two-argument form therefore leaves Progress and Usage at 0.
		/// </summary>
		public struct VolumeStatusInformation
		{
			/// <summary>
			/// The private setters mean these values can be set only inside the constructors.
			/// </summary>
			public RemoteFile RemoteFile { get; private set; }
			public VolumeInformation.VolumeStatus Status { get; private set; }
			public double Progress { get; private set; }
			public double Usage { get; private set; }

			public VolumeStatusInformation(RemoteFile remoteFile, VolumeInformation.VolumeStatus status)
				: this()
			{
				this.Status = status;
				this.RemoteFile = remoteFile;
			}

			public VolumeStatusInformation(RemoteFile remoteFile, VolumeInformation.VolumeStatus status, double progress, double usage)
				: this()
			{
				this.Status = status;
				this.Progress = progress;
				this.RemoteFile = remoteFile;
				this.Usage = usage;
			}
		}
	}
}
