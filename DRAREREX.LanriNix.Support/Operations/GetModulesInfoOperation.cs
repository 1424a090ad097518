/*
 * Writes product_version.txt and modules_version.csv to the report folder. The CSV lists name,
 * file version, product name, path, size and local creation and modification times for every file
 * in the install and add-on folders, and for the TAO_* and ACE* files. The reading runs on a
 * worker thread that walks a shared enumerator while the calling thread polls it every 300 ms.
 * When a poll finds no progress, the worker is aborted and the current file is written with
 * question marks and skipped. A new worker then resumes from the next file. The entries are sorted
 * and written below a header row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.Support.FileInformationChecker;
using DRAREREX.LanriNix.SupportTool.Resources;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;

namespace DRAREREX.LanriNix.Support.Operations
{
    public class GetModulesInfoOperation: AbstractOperation
    {
        #region Constants
        /// <summary>
        /// Poll interval for the worker thread; if the processed count does not change within one
        /// interval, the current file counts as stuck.
        /// </summary>
        private const int WAITING_PERIOD_FOR_DETERMINING_STUCK_STATE_MS = 300;
        #endregion

        #region Constructor
        public GetModulesInfoOperation()
        {
            Description = StringResources.GetModulesInfoOperation_Desc;
        }

        #endregion
        
        #region AbstractOperation members  

        protected override bool ExecuteOperation()
        {
            Log.Debug("[GetModulesInfoOperation]: save product version");
            saveProductVersion();
           
            Log.Debug("[GetModulesInfoOperation]: collect packaging information");
            // All three scans append to this one list, so a file found by more than one scan would
            // be listed once per scan.
            var files = new List<FileInfo>();
            using (var df = new DirectoryScan())
            {
                df.AddMask("*.*");
                df.CollectAllFiles(Locations.InstallPath);
                df.CollectAllFiles(AddonPathObtainer.Obtain());
                files.AddRange(df.Files);
                Log.Debug(string.Format("[GetModulesInfoOperation]: collect packaging information done, #files={0}", df.Files.Count));
            }

            Log.Debug("[GetModulesInfoOperation]: collect TAO");
            using (var df = new DirectoryScan())
            {
                df.AddMask("TAO_*");
                // Only the top level of the TAO and ACE folders is searched, and only names
                // starting with the given prefix are kept.
                df.CollectAllFiles(Locations.TaoPath, SearchOption.TopDirectoryOnly);
                files.AddRange(df.Files);
                Log.Debug(string.Format("[GetModulesInfoOperation]: collect TAO done, #files={0}", df.Files.Count));
            }

            Log.Debug("[GetModulesInfoOperation]: collect ACE");
            using (var df = new DirectoryScan())
            {
                df.AddMask("ACE*");
                df.CollectAllFiles(Locations.AcePath, SearchOption.TopDirectoryOnly);
                files.AddRange(df.Files);
                Log.Debug(string.Format("[GetModulesInfoOperation]: collect ACE done, #files={0}", df.Files.Count));
            }

            Log.Debug("[GetModulesInfoOperation]: prepare method imports");
            var fileEntries = new List<string>();
            // These Win32 structures are reused for every file and shared with each worker thread,
            // which works because at most one worker runs at a time.
            var sysTime = new Win32Imports.SystemTime();
            var from = new Win32Imports.FileTime();
            var to = new Win32Imports.FileTime();
            
            // A worker advances this shared enumerator after each finished file, and the caller
            // advances it when skipping a stuck one, so each file is handled once.
            var en = files.GetEnumerator();
            var moveNext = en.MoveNext();

            // True means a new worker must be started on the next loop pass; it is set at the
            // start and again after a stuck worker is aborted.
            var healthCheckFlag = true;
            // index counts the files handled so far; processedToHealthCheck holds its value as of
            // the last poll, and index is updated under indexLock while a worker runs.
            var index = 0;
            var processedToHealthCheck = 0;
            // The file the worker is currently on; after an abort the caller reads it to build the
            // skipped entry.
            var fi = (FileInfo)null;
            var thread = (Thread)null;
            // A worker stores an unexpected exception here, and the caller rethrows it wrapped
            // once the worker has ended.
            var internalExc = (Exception)null;
            var indexLock = new object();
            while (moveNext)
            {
                if (healthCheckFlag)
                {
                    // If "healthCheckFlag" then start an async I/O operation.
                    
                    thread = new Thread(() =>
                        {
                            try
                            {
                                do
                                {
                                    var clear = false;
                                    var versInfo = (FileVersionInfo)null;
                                    var fileEntry = (string)null;
                                    try
                                    {
                                        // The worker reads the current element without advancing;
                                        // advancing happens only in the finally below, after the
                                        // entry is complete.
                                        fi = en.Current;

                                        // Each timestamp goes from UTC FILETIME to local FILETIME
                                        // to SYSTEMTIME and then to a DateTime; ToFileTime yields
                                        // UTC, so the result is local wall-clock time.
                                        from.lFileTime = fi.CreationTime.ToFileTime();
                                        Win32Imports.LibWrap.FileTimeToLocalFileTime(from, to);
                                        Win32Imports.LibWrap.FileTimeToSystemTime(to, sysTime);
                                        var created = sysTime.ToDateTime();
                                        
                                        from.lFileTime = fi.LastWriteTime.ToFileTime();
                                        Win32Imports.LibWrap.FileTimeToLocalFileTime(from, to);
                                        Win32Imports.LibWrap.FileTimeToSystemTime(to, sysTime);
                                        var modified = sysTime.ToDateTime();
                                        
                                        versInfo = FileVersionInfo.GetVersionInfo(fi.FullName);
                                        fileEntry =
                                        string.Format(@"{0};{1};{2};{3};{4};{5};{6}",
                                                      Path.GetFileName(fi.FullName),
                                                      versInfo.FileVersion,
                                                      versInfo.ProductName,
                                                      fi.FullName,
                                                      lengthToStr(fi.Length),
                                                      created,
                                                      modified);
                                        // Set last, so an exception while reading leaves clear
                                        // false and the enumerator is not advanced; the exception
                                        // then ends the worker through the outer catch.
                                        clear = true;
                                    }
                                    finally
                                    {
                                        // If the thread is aborted in the middle of a file, this
                                        // finally still runs but with clear false, so the stuck
                                        // file stays current for the caller to skip.
                                        if (clear)
                                        {
                                            // Adding, advancing and counting happen together under
                                            // the lock, so a poll never sees index out of step
                                            // with the list.
                                            lock (indexLock)
                                            {
                                                fileEntries.Add(fileEntry);
                                                moveNext = en.MoveNext();
                                                ++index;
                                            }
                                        }
                                    }
                                }
                                while (moveNext);
                            }
                            catch (ThreadAbortException)
                            {
                                Log.Debug("[GetModulesInfoOperation]: abort async internal loop");
                            }
                            catch (Exception exc)
                            {
                                internalExc = exc;
                                Log.Error(exc, "[GetModulesInfoOperation]: async internal loop unexpected error");
                            }
                            
                            return;

                        });

                    thread.Start();
                }

                // Health-check: wait for the completion of the operation specified number of milliseconds.
                var completed = thread.Join(WAITING_PERIOD_FOR_DETERMINING_STUCK_STATE_MS);
                
                int processed;
                lock (indexLock)
                {
                    // processed is the number of files finished since the previous poll, e.g.
                    // index 57 after a previous value of 52 gives 5.
                    processed = (index - processedToHealthCheck);
                    processedToHealthCheck = index;
                }

                // A finished worker has either reached the end of the list, which leaves moveNext
                // false and ends the loop, or stopped on an exception.
                if (completed)
                {
                    // The operation completed (not stuck).
                    if (internalExc == null)
                    {
                        Log.Debug(string.Format("[GetModulesInfoOperation]: #files={0} for remaining period", processed));
                    }
                    else
                    {
                        throw new InvalidOperationException("[GetModulesInfoOperation]: internal thread loop error", internalExc);
                    }
                }
                else
                {
                    // The operation not completed within specified period.
                    Log.Debug(string.Format("[GetModulesInfoOperation]: #files={0} for exhausted period", processed));
                    // Some progress means the worker is slow but alive, so it keeps running and no
                    // new thread is started; zero progress over a whole interval counts as stuck.
                    healthCheckFlag = (processed == 0);
                    if (healthCheckFlag)
                    {
                        // Joining after the abort waits at most one interval for the worker to
                        // stop; a worker blocked in native code stops once the call returns.
                        thread.Abort();
                        thread.Join(WAITING_PERIOD_FOR_DETERMINING_STUCK_STATE_MS);

                        // False only if the worker finished a file between the poll and the abort;
                        // then nothing is skipped and the new worker resumes from the next file.
                        if (index == processedToHealthCheck)
                        {
                            // The skipped file keeps its name, path and size, with ? in place of
                            // version, product name and both dates.
                            var fileEntry = 
                                Path.GetFileName(fi.FullName) + ";?;?;" +
                                fi.FullName + ";" + lengthToStr(fi.Length) + ";?;?";
                            
                            fileEntries.Add(fileEntry);
                            
                            Log.Warn(string.Format("[GetModulesInfoOperation]: stuck --> skip: № {0}/{1}, {2}",
                                                   index,
                                                   files.Count,
                                                   fileEntry));
                            // The caller advances the enumerator itself because no worker is
                            // running; the next loop pass starts a new worker if files remain.
                            moveNext = en.MoveNext();
                            ++index;
                        }
                    }
                }
            }

            Log.Debug("[GetModulesInfoOperation]: write results");
            // The rows are sorted by their whole text, which starts with the file name; the header
            // is inserted afterwards so that it stays first.
            fileEntries.Sort();
            fileEntries.Insert(0, "File;Version;Product name;Full path;Size;Created;Modified");
            // new UTF8Encoding(true) makes the writer emit a UTF-8 byte order mark at the start of
            // the file.
            using (var stream = new FileStream(Path.Combine(Locations.ReportFolder, "modules_version.csv"), FileMode.Create))
            using (var writer = new StreamWriter(stream, new UTF8Encoding(true)))
            {
                foreach (string fe in fileEntries)
                {
                    writer.WriteLine(fe);
                }
            }

            Log.Debug("[GetModulesInfoOperation]: finish");
            fileEntries.Clear();
            return true;
        }

        private static void saveProductVersion()
        {
            File.WriteAllText(Path.Combine(Locations.ReportFolder, "product_version.txt"), RegistryHelper.GetProductVersion());
        }
        
        /// <summary>
        /// Inserts a comma every three digits counting from the right, e.g. 1234567 becomes
        /// 1,234,567 and 999 stays 999.
        /// </summary>
        private static string lengthToStr(long length)
        {
            string result = length.ToString();

            int count = 0;
            string ss = string.Empty;

            // Digits are prepended one at a time from the last one; after every third digit a
            // comma is added unless that digit is the first, which avoids a leading comma as in
            // ,123.
            for (int i = result.Length - 1; i > -1; i--)
            {
                ss = result[i] + ss;
                if (count == 2 && i != 0)
                {
                    ss = "," + ss;
                    count = 0;
                }
                else
                {
                    count++;
                }
            }

            return ss;
        }
        #endregion 
    }
}
