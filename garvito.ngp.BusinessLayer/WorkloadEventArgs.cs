/*
 * Workload levels and the event data that carries one level, raised by IArchive.WorkloadChanged
 * and read through State.
 */
using System;


namespace garvito.ngp.BusinessLayer
{
	public enum WorkloadState
	{
		WS_Green,
		WS_Yellow,
		WS_Red,
		Error,
		Good,
		Low
	}


	public class WorkloadEventArgs : EventArgs
	{
		private WorkloadState _state;

		public WorkloadEventArgs(WorkloadState state)
		{
			_state = state;
		}

		public WorkloadState State { get { return _state; } }
	}
}
