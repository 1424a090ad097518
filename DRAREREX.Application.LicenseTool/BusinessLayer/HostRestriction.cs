/*
 * Keeps per-host licence module counts in one dictionary keyed by LicensedFeatureType, next to the
 * host and its restriction state. Each typed count property reads and writes one entry of that
 * dictionary through the same helpers. SetModuleCount copies values from another dictionary, but
 * only for the types listed in ModuleTypes. A type with no entry always reads as 0.
 */
#region Usings

using System.Collections.Generic;
using DRAREREX.Framework.BaseUtils;
using garvito.ngp.BusinessLayer;
using IHostRestriction = DRAREREX.Application.LicenseTool.Contracts.IHostRestriction;
using HostRestrictionState = DRAREREX.Application.LicenseTool.Contracts.HostRestrictionState;

#endregion

namespace DRAREREX.Application.LicenseTool.BusinessLayer
{
	public class HostRestriction : IHostRestriction
	{
		/// <summary>
		/// Host becomes whatever Guard.ArgumentNotNull returns for host. The dictionary starts
		/// empty, so every count reads 0 until something sets it. The state is stored without any
		/// check.
		/// </summary>
		public HostRestriction(IHost host, HostRestrictionState state)
		{
			Host = Guard.ArgumentNotNull(host, "host");
			ModuleCount = new Dictionary<LicensedFeatureType, int>();
			State = state;
		}

		/// <summary>
		/// These are the types SetModuleCount copies. Neuro1Counter and Neuro1Tracker are not in
		/// the list, so SetModuleCount leaves them alone. AudioDetector and AudioDetectorCarAlarms
		/// are copied even though no count property here exposes them.
		/// </summary>
		public static LicensedFeatureType[] ModuleTypes =
		{
			LicensedFeatureType.Device16Ch,
			LicensedFeatureType.OfflineQuestor,
			LicensedFeatureType.MomentQuest,
			LicensedFeatureType.TagTracking,
			LicensedFeatureType.LicensePlateRecognitionPostVideo,
			LicensedFeatureType.FaceRecognitionPostVideo,
			LicensedFeatureType.OfflineAnalytics,
			LicensedFeatureType.FaceRecognitionRealtime,
			LicensedFeatureType.LicensePlateRecognitionRealtime,
			LicensedFeatureType.AudioDetector,
			LicensedFeatureType.AudioDetectorCarAlarms,
			LicensedFeatureType.DeviceNVR16Ch
		};

		public IHost Host { get; private set; }

		/// <summary>
		/// Reads Host.Name on every access rather than keeping a copy.
		/// </summary>
		public string HostName => Host.Name;

		public HostRestrictionState State { get; set; }

		/// <summary>
		/// Like every count property below, the getter returns 0 when the dictionary has no entry
		/// for its type. The setter adds the entry or overwrites it.
		/// </summary>
		public int CameraCount
		{
			get
			{
				return getCount(LicensedFeatureType.Device16Ch, ModuleCount);
			}
			set
			{
				ModuleCount[LicensedFeatureType.Device16Ch] = value;
			}
		}

		public int TextCount
		{
			get
			{
				return getCount(LicensedFeatureType.OfflineQuestor, ModuleCount);
			}
			set
			{
				ModuleCount[LicensedFeatureType.OfflineQuestor] = value;
			}
		}

		public int MomentQuestCount
		{
			get
			{
				return getCount(LicensedFeatureType.MomentQuest, ModuleCount);
			}
			set
			{
				ModuleCount[LicensedFeatureType.MomentQuest] = value;
			}
		}

		public int TagTrackCount
		{
			get
			{
				return getCount(LicensedFeatureType.TagTracking, ModuleCount);
			}
			set
			{
				ModuleCount[LicensedFeatureType.TagTracking] = value;
			}
		}

		public int LPRCount
		{
			get
			{
				return getCount(LicensedFeatureType.LicensePlateRecognitionPostVideo, ModuleCount);
			}
			set
			{
				ModuleCount[LicensedFeatureType.LicensePlateRecognitionPostVideo] = value;
			}
		}

		public int FaceCount
		{
			get
			{
				return getCount(LicensedFeatureType.FaceRecognitionPostVideo, ModuleCount);
			}
			set
			{
				ModuleCount[LicensedFeatureType.FaceRecognitionPostVideo] = value;
			}
		}

		public int OfflineAnalyticsCount
		{
			get
			{
				return getCount(LicensedFeatureType.OfflineAnalytics, ModuleCount);
			}
			set
			{
				ModuleCount[LicensedFeatureType.OfflineAnalytics] = value;
			}
		}

		public int FaceRealtimeCount
		{
			get
			{
				return getCount(LicensedFeatureType.FaceRecognitionRealtime, ModuleCount);
			}
			set
			{
				ModuleCount[LicensedFeatureType.FaceRecognitionRealtime] = value;
			}
		}

		public int LPRRealtimeCount
		{
			get
			{
				return getCount(LicensedFeatureType.LicensePlateRecognitionRealtime, ModuleCount);
			}
			set
			{
				ModuleCount[LicensedFeatureType.LicensePlateRecognitionRealtime] = value;
			}
		}

		public int DeviceNVR16Count
		{
			get
			{
				return getCount(LicensedFeatureType.DeviceNVR16Ch, ModuleCount);
			}
			set
			{
				ModuleCount[LicensedFeatureType.DeviceNVR16Ch] = value;
			}
		}

		/// <summary>
		/// Only this setter or a direct write to ModuleCount changes this value, because its type
		/// is outside ModuleTypes.
		/// </summary>
		public int NeuroCounterCount
		{
			get
			{
				return getCount(LicensedFeatureType.Neuro1Counter, ModuleCount);
			}
			set
			{
				ModuleCount[LicensedFeatureType.Neuro1Counter] = value;
			}
		}

		public int NeuroTrackerCount
		{
			get
			{
				return getCount(LicensedFeatureType.Neuro1Tracker, ModuleCount);
			}
			set
			{
				ModuleCount[LicensedFeatureType.Neuro1Tracker] = value;
			}
		}

		/// <summary>
		/// The live dictionary behind all counts. Writes made through it directly show up in the
		/// properties, and the other way round.
		/// </summary>
		public Dictionary<LicensedFeatureType, int> ModuleCount { get; private set; }

		/// <summary>
		/// Example: input {Device16Ch: 4, TagTracking: 2} sets those two to 4 and 2 and the other
		/// ten ModuleTypes to 0. The Neuro counts keep their earlier values, and input keys outside
		/// ModuleTypes are ignored. A null argument fails at the first lookup.
		/// </summary>
		public void SetModuleCount(Dictionary<LicensedFeatureType, int> moduleCount)
		{
			foreach (var licensedFeatureType in ModuleTypes)
			{
				setCount(licensedFeatureType, moduleCount);
			}
		}

		private void setCount(LicensedFeatureType licensedFeatureType, Dictionary<LicensedFeatureType, int> moduleCount)
		{
			ModuleCount[licensedFeatureType] = getCount(licensedFeatureType, moduleCount);
		}

		/// <summary>
		/// A missing key and a stored 0 look the same to callers.
		/// </summary>
		private int getCount(LicensedFeatureType licensedFeatureType, Dictionary<LicensedFeatureType, int> moduleCount)
		{
			int value;
			if (!moduleCount.TryGetValue(licensedFeatureType, out value))
			{
				return 0;
			}

			return value;
		}
	}
}
