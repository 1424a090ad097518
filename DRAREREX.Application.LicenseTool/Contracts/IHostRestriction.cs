/*
 * Declares the host restriction contract that HostRestriction implements, together with its state
 * enum. The contract pairs a host with typed module counts and bulk copying from a dictionary.
 */
using System.Collections.Generic;
using garvito.ngp.BusinessLayer;

namespace DRAREREX.Application.LicenseTool.Contracts
{
	public enum HostRestrictionState
	{
		Disabled,
		UpgradeOnly,
		Enabled,
		/// <summary>
		/// HasRestrictions and BadHostState share values with UpgradeOnly and Enabled, so
		/// comparisons cannot tell them apart and a switch cannot list both names.
		/// </summary>
		HasRestrictions = UpgradeOnly,
		BadHostState = Enabled,
	}

	public interface IHostRestriction
	{
		IHost Host { get; }

		HostRestrictionState State { get; set; }

		Dictionary<LicensedFeatureType, int> ModuleCount { get; }

		string HostName { get; }

		int CameraCount { get; set; }

		int TextCount { get; set; }

		int MomentQuestCount { get; set; }

		int TagTrackCount { get; set; }

		int LPRCount { get; set; }

		int FaceCount { get; set; }

		int OfflineAnalyticsCount { get; set; }

		int FaceRealtimeCount { get; set; }

		int LPRRealtimeCount { get; set; }

		int DeviceNVR16Count { get; set; }

		int NeuroCounterCount { get; set; }

		int NeuroTrackerCount { get; set; }

		void SetModuleCount(Dictionary<LicensedFeatureType, int> moduleCount);
	}
}
