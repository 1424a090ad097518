/*
 * Keeps a ListView of processes refreshed once a second: a Windows Forms timer ticks on the UI
 * thread, and each tick queues a thread-pool item that asks the obtainer for a snapshot, then
 * marshals back with Invoke to update the rows and cache the snapshot. Rows are keyed by process
 * id and are added, updated or removed to match each snapshot. CPU load and working-set change are
 * deltas against the cached previous snapshot, so rows must be shown before the cache is replaced.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;

using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.Utility;
using Support;

namespace DRAREREX.LanriNix.Support
{
	public class ProcessInformationPresenter
    {
        private const int REFRESH_TIME_MILLISECOND = 1000;

        /// <summary>
        /// A Forms timer raises Tick on the UI thread, so only the query itself is moved to the
        /// thread pool.
        /// </summary>
        private readonly System.Windows.Forms.Timer _timer;
        private readonly ListView _view;
        private readonly CheckBox _checkShowAll;

        /// <summary>
        /// Previous snapshot, replaced wholesale each cycle and written only inside Invoke on the
        /// UI thread.
        /// </summary>
        private readonly List<ProcessInformation> _previosInfos;
        private readonly IProcessInformationObtainer _processInformationObtainer;

        #region Constructors
        public ProcessInformationPresenter(IProcessInformationObtainer processInformationObtainer, ProcessListView processListView)
            : this(processInformationObtainer, processListView.ListView, processListView.ShowAllProcess)
        { }

        public ProcessInformationPresenter(IProcessInformationObtainer processInformationObtainer, ListView listView, CheckBox checkShowAll)
        {
            _processInformationObtainer = Guard.ArgumentNotNull(processInformationObtainer, "processInformationObtainer");
            _view = Guard.ArgumentNotNull(listView, "listView");
            _checkShowAll = Guard.ArgumentNotNull(checkShowAll, "checkShowAll");
            _previosInfos = new List<ProcessInformation>();

            _timer = new System.Windows.Forms.Timer();
            _timer.Interval = REFRESH_TIME_MILLISECOND;
            _timer.Tick += new EventHandler(timer_Tick);
        }
        #endregion

        /// <summary>
        /// The first refresh comes one interval after starting, not immediately.
        /// </summary>
        public void Start()
        {
            _timer.Enabled = true;
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Enabled = false;
            _timer.Stop();
        }

        public IProcessInformationObtainer ProcessInformationObtainer
        {
            get { return _processInformationObtainer; }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            updateInformation();
        }

        private void updateInformation()
        {
            // The lock covers only the queueing; each work item runs outside it, so a query slower
            // than the interval can overlap the next one.
            lock (this)
            {
                ThreadPool.QueueUserWorkItem(updateInformation);
            }
        }

        private void updateInformation(object state)
        {
            // The box means show all, so it is negated: checked asks for every process, unchecked
            // for server processes only.
            var processInformations = ProcessInformationObtainer.Obtain(!_checkShowAll.Checked);
            // Invoke blocks the worker until the UI thread finishes, and the two calls run in
            // order, so deltas are computed against the old cache before it is replaced.
            _view.Invoke((MethodInvoker)delegate()
            {
                showProcessInfos(processInformations);
            });

            _view.Invoke((MethodInvoker)delegate()
            {            
                cacheProcessInfos(processInformations);
            });
        }
        
        private void showProcessInfos(IEnumerable<ProcessInformation> results)
        {
            showCurrentProcessInfos(results);
            // Stale rows are removed after additions, comparing each row's Name with the ids in
            // the current snapshot.
            removeOutdatedProcessInfos(results);
        }

        private void showCurrentProcessInfos(IEnumerable<ProcessInformation> results)
        {
            foreach(var pi in results)
            {
                if (isProcessInfoShowed(pi))
                {
                    updateExistedProcessInfo(pi);
                }
                else
                {
                    createNewProcessInfo(pi);
                }
            }
        }

        private bool isProcessInfoShowed(ProcessInformation pi)
        {
            // ContainsKey and the indexer match on the item Name, which createNewProcessInfo sets
            // to the process id.
            return _view.Items.ContainsKey(pi.ProcessId);
        }

        private static List<string> getProcessIdFrom(IEnumerable<ProcessInformation> results)
        {
            List<string> processIdList = new List<string>();
            foreach (var process in results)
            {
                processIdList.Add(process.ProcessId);
            }

            return processIdList;
        }

        private void removeOutdatedProcessInfos(IEnumerable<ProcessInformation> results)
        {
            List<string> processIdList = getProcessIdFrom(results);

            foreach (ListViewItem item in _view.Items)
            {
                string processId = item.Name;
                if ( ! processIdList.Contains(processId))
                {
					_view.Items.Remove(item);
                }
            }
        }

        /// <summary>
        /// Column order is id, name, CPU, working set, working-set change, reads, owner, virtual
        /// size, writes; CPU and change start blank because no earlier sample exists.
        /// </summary>
        private void createNewProcessInfo(ProcessInformation pi)
        {
            ListViewItem item = _view.Items.Add(pi.ProcessId);
            item.Name = pi.ProcessId;

            item.SubItems.Add(pi.Name);
            item.SubItems.Add(string.Empty);
            item.SubItems.Add(pi.WorkingSetSize + " MB");
            item.SubItems.Add(string.Empty);
            item.SubItems.Add(pi.ReadTransferCount + " KB");
            item.SubItems.Add(formatOwnerName(pi));
            item.SubItems.Add(pi.VirtualSize + " MB");
            item.SubItems.Add(pi.WriteTransferCount + " MB");
        }

        private void updateExistedProcessInfo(ProcessInformation pi)
        {
            var item = _view.Items[pi.ProcessId];
            var counterResult = calculateProcessorWorkloadFor(pi);

            item.SubItems[0].Text = pi.ProcessId;
            item.SubItems[1].Text = pi.Name;
            item.SubItems[2].Text = formatProcessWorkload(counterResult);
            item.SubItems[3].Text = pi.WorkingSetSize + " MB";
            item.SubItems[4].Text = formatWorkingSetChange(calculateWorkingSetChange(pi));
            item.SubItems[5].Text = pi.ReadTransferCount + " KB";
            item.SubItems[6].Text = formatOwnerName(pi);
            item.SubItems[7].Text = pi.VirtualSize + " MB";
            item.SubItems[8].Text = pi.WriteTransferCount + " MB";
        }

        private static string formatWorkingSetChange(double workingSetChange)
        {
            // Zero shows as blank; a rise from 50 MB to 52 MB shows as 2048 KB.
            return workingSetChange == 0 ? String.Empty : workingSetChange + " KB";
        }

        private static string formatProcessWorkload(double processWorkload)
        {
            return processWorkload == 0 ? String.Empty : processWorkload + "%";
        }

        private double calculateProcessorWorkloadFor(ProcessInformation pi)
        {
            ProcessInformation previousInfo = getPreviousInfoBy(pi.ProcessId);
            if (previousInfo == null)
            {
                return 0;
            }

            double dKernelMode = pi.KernelModeTime - previousInfo.KernelModeTime;
            double dUserMode = pi.UserModeTime - previousInfo.UserModeTime;
            double sampling = (pi.SamplingTime - previousInfo.SamplingTime).TotalMilliseconds;

            // Kernel and user times are in 100-nanosecond units, so dividing by 10000 gives
            // milliseconds; 5000000 units over 1000 ms on 4 processors give 500 / 1000 * 100 / 4 =
            // 12.5%.
            return Math.Round((dKernelMode + dUserMode) / 10000 / sampling * 100 / Environment.ProcessorCount, 2);
        }

        private static string formatOwnerName(ProcessInformation pi)
        {
            // Null parts concatenate as empty, so an unknown owner shows as "/".
            return pi.OwnerDomain + '/' + pi.OwnerName;
        }

        private long calculateWorkingSetChange(ProcessInformation pi)
        {
            ProcessInformation previousInfo = getPreviousInfoBy(pi.ProcessId);
            if (previousInfo == null)
            {
                return 0;
            }

            // Sizes are whole megabytes, so the change moves in steps of 1024 KB; the casts to
            // long let a shrinking working set come out negative.
            return ((long)pi.WorkingSetSize - (long)previousInfo.WorkingSetSize) * 1024;
        }

        /// <summary>
        /// Linear search by id string; returns null for a process absent from the last snapshot.
        /// </summary>
        private ProcessInformation getPreviousInfoBy(string processId)
        {
            foreach (ProcessInformation previousInfo in _previosInfos)
            {
                if (previousInfo.ProcessId == processId)
                {
                    return previousInfo;
                }
            }

            return null;
        }

        private void cacheProcessInfos(IEnumerable<ProcessInformation> currentProcessesInfo)
        {
            _previosInfos.Clear();
            _previosInfos.AddRange(currentProcessesInfo);
        }

        /// <summary>
        /// Looks only in the last cached snapshot and returns the readable name of a server process
        /// with that id, or an empty string otherwise.
        /// </summary>
        public string GetObvetixNameIfPossible(int id)
        {
            foreach (ProcessInformation pi in _previosInfos)
            {
                if (pi.IsObvetixProcess && pi.ProcessId == id.ToString())
                {
                    return pi.Name;
                }
            }

            return String.Empty;
        }
    }
}
