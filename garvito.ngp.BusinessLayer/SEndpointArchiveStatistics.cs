/*
 * Mutable struct pairing an endpoint name and an archive name with the archive depth as a time
 * range and an average record time; as a value type, each assignment copies all four fields.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
	public struct SEndpointArchiveStatistics
	{
		public string EndpointName;
		public string ArchiveName;
		public TimeRange ArchiveDepth;
		public Int64 AverageRecordTime;

		public SEndpointArchiveStatistics(string endpointName, string archiveName, TimeRange archiveDepth, Int64 averageRecordTime)
		{
			EndpointName = endpointName;
			ArchiveName = archiveName;
			ArchiveDepth = archiveDepth;
			AverageRecordTime = averageRecordTime;
		}
	}
}
