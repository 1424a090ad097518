/*
 * Read-only pair of a total CPU usage and a maximum network usage, both stored exactly as passed
 * to the constructor.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
	public class PlatformStat
	{
		private Double _cpuTotalUsage;
		public Double CpuTotalUsage
		{
			get { return _cpuTotalUsage; }
		}

		private Double _netMaxUsage;
		public Double NetMaxUsage
		{
			get { return _netMaxUsage; }
		}

		public PlatformStat(Double cpuTotalUsage, Double netMaxUsage)
		{
			_cpuTotalUsage = cpuTotalUsage;
			_netMaxUsage = netMaxUsage;
		}
	}
}
