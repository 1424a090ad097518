/*
 * Holds the settings for creating an archive, labelled through localized property attributes, and
 * derives its access point name. The host-only constructor gives a blue archive with no name, zero
 * depth restriction, a flush timeout of 10 and an empty volume map. The full constructor maps each
 * given volume to false and leaves Volumes null when no array is passed.
 */
using System.Collections.Generic;

using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;

using ConfiguratorInterface;

using garvito.ngp.Common;
using garvito.ngp.Component;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
	public class ArchiveCreationParams
	{
		private readonly string _node;
		private readonly string _accessPoint;
		private readonly Dictionary<RemoteFile, bool> _volumes;

		internal ArchiveCreationParams(string node)
			: this(System.Drawing.Color.Blue, null, null, 0, new RemoteFile[0])
		{
			// Only this constructor sets the node; with the full constructor it stays null, which
			// feeds into the derived AccessPoint.
			_node = node;
		}

		internal ArchiveCreationParams(System.Drawing.Color color, string accessPoint,
			string name, ulong depthRestriction, RemoteFile[] remoteVolumes)
		{
			Color = color;
			_accessPoint = accessPoint;
			Name = name;
			DepthRestriction = depthRestriction;
			FlushTimeout = 10;

			_volumes = null;
			if (remoteVolumes != null)
			{
				_volumes = new Dictionary<RemoteFile, bool>(remoteVolumes.Length);
				foreach (var volume in remoteVolumes)
				{
					_volumes.Add(volume, false);
				}
			}
		}

		[Impl.Localization.LocalizedCategory("Category_ObjectSettings")]
		[Impl.Localization.LocalizedDisplayName("ArchiveCreation_Color")]
		[Impl.Localization.LocalizedDescription("ArchiveCreation_ColorDescription")]
		public System.Drawing.Color Color
		{
			get;
			set;
		}

		[Impl.Localization.LocalizedCategory("Category_ObjectSettings")]
		[Impl.Localization.LocalizedDisplayName("ArchiveCreation_Name")]
		[Impl.Localization.LocalizedDescription("ArchiveCreation_NameDescription")]
		public string Name
		{
			get;
			set;
		}

		[Impl.Localization.LocalizedCategory("Category_ObjectSettings")]
		[Impl.Localization.LocalizedDisplayName("ArchiveCreation_DepthRestriction")]
		[Impl.Localization.LocalizedDescription("ArchiveCreation_DepthRestrictionDescription")]
		public ulong DepthRestriction
		{
			get;
			set;
		}

		[Impl.Localization.LocalizedCategory("Category_ObjectSettings")]
		[Impl.Localization.LocalizedDisplayName("ArchiveCreation_FlushTimeout")]
		[Impl.Localization.LocalizedDescription("ArchiveCreation_FlushTimeoutDescription")]
		public ulong FlushTimeout
		{
			get;
			set;
		}

		/// <summary>
		/// Browsable(false) hides this computed value from property grids.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string AccessPoint
		{
			get 
			{
				if (!string.IsNullOrEmpty(_accessPoint))
				{
					return _accessPoint;
				}
				// Named colors use their name, so Blue gives "Blue"; others use ToArgb in hex,
				// which includes alpha, so opaque RGB 0x12,0x34,0x56 gives 0xFF123456, eight
				// digits despite X6.
				var containerName = Color.IsNamedColor ? Color.Name : string.Format("0x{0:X6}", Color.ToArgb());
				var name = new ObjectName(ENameType.ModelObject, null, _node, 
					"MultimediaStorage", containerName, "MultimediaStorage");
				return name.ToString();
			}
		}

		/// <summary>
		/// Returns the stored dictionary itself, so callers that change a volume's flag change
		/// these parameters.
		/// </summary>
		public IDictionary<RemoteFile, bool> Volumes
		{
			get
			{
				return _volumes;
			}
		}
	}


}
