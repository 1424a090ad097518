/*
 * Acts as the client entry point for one sponsor node. It reaches the node through a CORBA naming
 * service at the given endpoints and builds the host agent wrapper, admin helper, domain manager
 * and security provider on top of it. Configuration critical sections are counted: the first to
 * open begins the admin transaction and raises ConfigLocked. When the last closes, the transaction
 * commits and ConfigUnlocked is raised, and any commit error goes to
 * onApplyingDeferredChangesError. The class also collects platform and integrity information,
 * downloads installer packages and creates backup and restore processors. Dispose tears the
 * objects down and rolls back an open transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using ConfiguratorInterface;
using garvito.ngp.BusinessLayer.ClusterDiscovery;
using garvito.ngp.Common;
using garvito.ngp.Common.Backup;
using garvito.ngp.Common.Logging;
using garvito.ngp.mmss.Monitor;
using garvito.ru.InfraServer;
using File = System.IO.File;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class Root : IRoot, IDisposable, IBackupRestoreProcessorFactory
    {
        private const string MMClient_dll = "MMClient.dll";

        /// <summary>
        /// Guards _locks and the two private event delegates.
        /// </summary>
        object _lock = new object();
        /// <summary>
        /// Open critical sections in creation order; a count of 1 marks the outermost one.
        /// </summary>
        List<DisposableImpl> _locks = new List<DisposableImpl>();
        IContainer _namingServiceContainer;
        DomainManager _domainManager;
        SecurityInfoProvider _securityStorage;
        IConfiguartionTransaction _configuartionTransaction;
        IDisposable _corbaReactor;
        CorbaRoot _corbaRoot;
        private BatchLoader _loader;
        /// <summary>
        /// Static, so one id is generated per process and shared by every Root instance.
        /// </summary>
        static string _clientId = Guid.NewGuid().ToString();

        /// <summary>
        /// authentication token which will be used to connect native bl
        /// </summary>
        internal string NativeBLAuthToken { get; set; }

        /// <summary>
        /// Checks the files named in a manifest and sets manifestState and nFilesChecked. It
        /// returns a result list handle, which is read with GetNextFileError and released with
        /// Free.
        /// </summary>
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SysIntegrity_CheckManifest_utf16")]
        private static extern IntPtr SysIntegrity_CheckManifest_utf16([MarshalAs(UnmanagedType.LPWStr)]string manifestFilePathUtf16, ref int manifestState, ref int nFilesChecked);

        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SysIntegrity_ManifestCheckResult_Free")]
        private static extern void SysIntegrity_ManifestCheckResult_Free(IntPtr list);

        /// <summary>
        /// Returns 1 while another file error is available, setting fileName to an ANSI string
        /// pointer and error to its code.
        /// </summary>
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SysIntegrity_ManifestCheckResult_GetNextFileError")]
        private static extern int SysIntegrity_ManifestCheckResult_GetNextFileError(IntPtr list, ref IntPtr fileName, ref int error);

        public bool ObjectCollectionsDisabled { get; private set; }

        /// <summary>
        /// Busyness layer client instance. 
        /// All device operations should go through Device root interface object
        /// </summary>
        public static IRoot CreateRoot(string endpoints, string logLevel, string logFilePath)
        {
            return new Root(endpoints, logLevel, logFilePath);
        }

        /// <summary>
        /// Busyness layer client instance. 
        /// All device operations should go through Device root interface object
        /// </summary>
        public static IRoot CreateRoot(string host, int port, string logLevel, string logFilePath)
        {
            return new Root(host, port, logLevel, logFilePath);
        }

        public static void InitializeRepository()
        {
            // Queues the repository load on a thread-pool thread and returns without waiting for
            // it.
            ThreadPool.QueueUserWorkItem(delegate(object obj)
            {
                Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.RepositoryManager.Get();
            });
        }

        internal Root(string endpoints, string logLevel, string logFilePath)
        {
            ObjectCollectionsDisabled = false;

            init(endpoints, logLevel, logFilePath);
        }

        internal Root(string host, int port, string logLevel, string logFilePath)
        {
            // Host and port may be changed by normalization before the endpoint is built; for
            // example host "node1" with port 2809 gives "iiop:1.2@node1:2809".
            MonitorContainer.NormalizeHostAndPort(ref host, ref port);
            init(string.Format("iiop:1.2@{0}:{1}", host, port), logLevel, logFilePath);
        }

        /// <summary>
        /// Each object is built from the ones created before it, so the order matters. Any failure
        /// calls Dispose to release what was already created, then rethrows as
        /// InvalidSponsorHostException with the same message.
        /// </summary>
        private void init(string endpoints, string logLevel, string logFilePath)
        {
            SponsorEndpoints = endpoints;
            Log.Info("Init Root object. id: {0}, endpoints = {1}", GetHashCode(), endpoints);

            try
            {
                _corbaReactor = new CorbaReactor();
                _namingServiceContainer = CorbaUtils.InitializeNamingServiceContainer(endpoints);
                _configuartionTransaction = new GuiClient.SingleCommitTransaction(_namingServiceContainer);

                HostAgent = new Robust<ru.InfraServer.HostAgent>(() =>
                    _namingServiceContainer.FindExternalObject("HostAgent/HostAgent") as ru.InfraServer.HostAgent);

                // The empty action forces a call to the host agent, so an unreachable agent fails
                // construction instead of a later call.
                HostAgent.ExecuteMethod(agent => { },
                    exception =>
                    {
                        throw new InvalidSponsorHostException("Can't acquire host agent.", exception);
                    });

                _loader = new BatchLoader();
                AdminHelper = new GuiClient.AdminClientHelper(_namingServiceContainer, _configuartionTransaction, _loader, HostAgent);
                _domainManager = new DomainManager(this, AdminHelper, HostAgent);
                _corbaRoot = new CorbaRoot(SponsorEndpoints, logFilePath, logLevel);
                _securityStorage = new SecurityInfoProvider(AdminHelper, this);
            }
            catch (Exception e)
            {
                // Dispose checks each field for null, so it can run on a partly built object.
                Dispose();
                throw new InvalidSponsorHostException(e.Message, e);
            }
        }

        public event InvalidSponsorHostDelegate OnInvalidSponsorHost;
        public event SponsorHostDomainChangedDelegate OnSponsorHostDomainChanged;

        public ICorbaRoot CorbaRoot { get { return _corbaRoot; } }

        public void ActivateBatchLoader()
        {
            BatchLoader.Activate();
        }

        public void DeactivateBatchLoader()
        {
            BatchLoader.Deactivate();
        }

        internal BatchLoader BatchLoader
        {
            get { return _loader; }
        }

        public IDomain Domain
        {
            get { return _domainManager.GetDomain(); }
        }

        public IDomain Proclaim(string newId)
        {
            return _domainManager.Proclaim(newId);
        }

        /// <summary>
        /// Subscription changes take _lock so they cannot race with the reads of _configLocked and
        /// _configUnlocked inside the critical-section methods.
        /// </summary>
        internal event EventHandler ConfigLocked
        {
            add
            {
                lock (_lock)
                {
                    _configLocked += value;
                }
            }
            remove
            {
                lock (_lock)
                {
                    _configLocked -= value;
                }
            }
        }

        internal event EventHandler ConfigUnlocked
        {
            add
            {
                lock (_lock)
                {
                    _configUnlocked += value;
                }
            }
            remove
            {
                lock (_lock)
                {
                    _configUnlocked -= value;
                }
            }
        }

        /// <summary>
        /// Each call returns a new handle whose callback is RemoveConfigCriticalSection. Only the
        /// first outstanding section begins the transaction and raises ConfigLocked. For example:
        /// open A begins and raises the event, open B does neither, disposing B only removes it,
        /// and disposing A commits and raises ConfigUnlocked. Handlers run while _lock is held.
        /// </summary>
        public virtual IDisposable CreateConfigCriticalSection()
        {
            var result = new DisposableImpl(RemoveConfigCriticalSection);
            lock (_lock)
            {
                Log.Info("Enter to section");

                _locks.Add(result);
                if (_locks.Count == 1)
                {
                    AdminHelper.Transaction.Begin();
                }

                var handler = _configLocked;
                if (handler != null)
                {
                    if (_locks.Count == 1)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
            return result;
        }

        public event ApplyingDeferredChangesErrorDelegate onApplyingDeferredChangesError;

        /// <summary>
        /// Called with the commit exception text after _lock has been released.
        /// </summary>
        private void sendApplyingDefferedChangesError(string reason)
        {
            var handler = onApplyingDeferredChangesError;
            if (handler != null)
                handler(reason);
        }

        /// <summary>
        /// Marks the sponsor host as disconnected when it is a Host. A failure reading the domain
        /// is only logged, and reporting continues with an empty host name.
        /// </summary>
        public void SendInvalidSponsorHost(InvalidSponsorHostReason reason)
        {
            var sponsorHostName = string.Empty;
            try
            {
                var sponsorHost = Domain.SponsorNode as Host;
                if (sponsorHost != null)
                {
                    sponsorHostName = sponsorHost.Name;
                    sponsorHost.IsDisconnected = true;
                }
            }
            catch (Exception e)
            {
                Log.Warn(e, "Sponsor host already removed from collection");
            }
            // The reason fills {0} and the host name fills {1}, even though the name appears first
            // in the text.
            Log.Error("Reporting invalid sponsor node: {1}. Reason: {0}", reason, sponsorHostName);
            var handler = OnInvalidSponsorHost;
            if (handler != null)
            {
                handler(reason);
            }
            else
            {
                Log.Warn("Can't SendInvalidSponsorHost, handlers list is empty.");
            }
        }

        public void SendSponsorHostDomainChanged(string host)
        {
            var handler = OnSponsorHostDomainChanged;
            if (handler != null)
            {
                handler(host);
            }
        }

        public ISecurityInfoProvider SecurityInfoProvider
        {
            get { return _securityStorage; }
        }

        /// <summary>
        /// Releases in this order: naming container, domain manager, CORBA root, reactor, then
        /// transaction rollback. The first exception is logged and swallowed, so the steps after it
        /// are skipped.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Log.Info("Start Disposing Root object. id: {0}", GetHashCode());
                Log.Debug("deinitialization naming service container");
                CorbaUtils.DeinitializeNamingServiceContainer(SponsorEndpoints);
                _namingServiceContainer = null;

                if (_domainManager != null)
                {
                    Log.Debug("disposing domain manager");
                    _domainManager.Dispose();
                    _domainManager = null;
                }

                if (_corbaRoot != null)
                {
                    Log.Debug("disposing corba root container");
                    _corbaRoot.Dispose();
                    _corbaRoot = null;
                }

                if (_corbaReactor != null)
                {
                    Log.Debug("diposing corba reactor");
                    _corbaReactor.Dispose();
                    _corbaReactor = null;
                }

                // Rolling back discards changes from any critical section still open.
                if ((AdminHelper != null) && (AdminHelper.Transaction != null))
                {
                    Log.Debug("rolling transaction back");
                    AdminHelper.Transaction.Rollback();
                }
                Log.Info("Disposed Root object. id: {0}", GetHashCode());
            }
            catch (Exception e)
            {
                Log.Error(e, "Root.Dispose()  FAILED! object. id: {0}", GetHashCode());
            }
        }

        public static string ClientID
        {
            get { return _clientId; }
        }

        public string SponsorEndpoints { get; private set; }

        public IEnumerable<IAudioCardInfo> AudioInputDevices
        {
            get
            {
                // Each read queries the native device list again and returns a new list.
                return InputDevicesList.Get(_corbaRoot);
            }
        }

        internal IConfiguartionTransaction ConfiguartionTransaction
        {
            get { return _configuartionTransaction; }
        }

        public static IHostDiscoverer CreateHostDiscoverer()
        {
            return new HostDiscoverer();
        }

        public static Result DiscoverCluster(string connectionString)
        {
            return ClusterNgpNodeDiscovery.Discover(connectionString);
        }

        /// <summary>
        /// The address carries the whole endpoints string and the port is always 0.
        /// </summary>
        public void GetSponsorNodeAddressInfo(out string address, out int port)
        {
            address = SponsorEndpoints;
            port = 0;
        }

        public IBackupProcessor CreateBackupProcessor(BackupParameters backupParameters)
        {
            return new GuiClient.Backup.BackupProcessor(backupParameters, SponsorEndpoints);
        }

        public IRestoreProcessor CreateRestoreProcessor(RestoreParameters parameters)
        {
            return new GuiClient.Backup.RestoreProcessor(parameters, SponsorEndpoints);
        }

        public ITicketOfflineProcessor CreateTicketOfflineProcessor(TicketParameters parameters)
        {
            return new GuiClient.Backup.TicketOfflineProcessor(parameters);
        }

        /// <summary>
        /// Fills the platform fields from the host agent; a failure there is logged and rethrown.
        /// Local and host integrity results are added afterwards. Dictionary.Add throws
        /// ArgumentException if an AdditionalInfo name repeats a key already added.
        /// </summary>
        public Dictionary<string, string> SponsorHostPlatformInfo()
        {
            var platformInfo = new Dictionary<string, string>();
            HostAgent.ExecuteMethod(hostAgent =>
            {
                var pi = hostAgent.GetPlatformInfo();
                platformInfo.Add(PlatformInfoKeys.OsSysName, pi.OsSysName);
                platformInfo.Add(PlatformInfoKeys.OsRelease, pi.OsRelease);
                platformInfo.Add(PlatformInfoKeys.OsVersion, pi.OsVersion);
                platformInfo.Add(PlatformInfoKeys.OsMachine, pi.OsMachine);
                platformInfo.Add(PlatformInfoKeys.ComputerName, pi.ComputerName);
                platformInfo.Add(PlatformInfoKeys.NgpVersion, pi.NgpVersion);
                foreach (var i in pi.AdditionalInfo)
                {
                    platformInfo.Add(i.name, i.value);
                }
            }, ex =>
            {
                Log.Error(ex, "Could not obtain information of node platform: {0}", SponsorEndpoints);
                throw ex;
            }
            );

            string stateInfo = string.Empty;
            int state = checkLocalSystemIntegrity(ref stateInfo);
            platformInfo.Add(PlatformInfoKeys.LocalSystemIntegrityState, state.ToString());
            platformInfo.Add(PlatformInfoKeys.LocalSystemIntegrityInfo, stateInfo);

            stateInfo = string.Empty;
            // The host state is 0 when the agent call failed.
            state = (int)checkHostSystemIntegrity(ref stateInfo);
            platformInfo.Add(PlatformInfoKeys.HostSystemIntegrityState, state.ToString());
            platformInfo.Add(PlatformInfoKeys.HostSystemIntegrityInfo, stateInfo);

            return platformInfo;
        }

        /// <summary>
        /// Combines the manifests with Math.Min, so the result is the lowest per-manifest value.
        /// info collects the text from every manifest that reported problems.
        /// </summary>
        private int checkLocalSystemIntegrity(ref string info)
        {
            if (Utils.IsRunUnderUnix)
            {
                return Math.Min(
                   Math.Min(
                        checkLocalSystemIntegrity(ref info, "core.sha256sums"),
                        checkLocalSystemIntegrity(ref info, "ui.sha256sums")),
                    checkLocalSystemIntegrity(ref info, "ui-bin.sha256sums"));
            }
            else
            {
                return Math.Min(
                                    checkLocalSystemIntegrity(ref info, "ui.sha256sums"),
                                    checkLocalSystemIntegrity(ref info, "core-client.sha256sums"));
            }
        }

        private int checkLocalSystemIntegrity(ref string info, string manifestFile)
        {
            string tempInfo = string.Empty;

            int manifestState = 0, nFilesChecked = 0;
            IntPtr fileNameCharPtr = default(IntPtr);
            int error = 0;

            // Goes two levels up from the entry assembly's path. For example,
            // "/opt/app/bin/ui.exe" gives "/opt/app/bin", then "/opt/app", and the manifest
            // becomes "/opt/app/ui.sha256sums".
            string coreRoot = Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
            string manifestFilePath = Path.Combine(coreRoot, manifestFile);

            IntPtr list = SysIntegrity_CheckManifest_utf16(manifestFilePath, ref manifestState, ref nFilesChecked);
            // A non-OK manifest state adds one "name - state," line. Each file error below adds
            // "file - error,". Any collected text makes the result FAILED.
            if (manifestState !=
                (int)ESystemIntegrityManifestState.SYS_INTEGR_MMST_OK)
            {
                tempInfo += string.Format("{0} - {1},\n", manifestFile, ((ESystemIntegrityManifestState)manifestState).ToString());
            }

            while (1 == SysIntegrity_ManifestCheckResult_GetNextFileError(list, ref fileNameCharPtr, ref error))
            {
                string fileName = Marshal.PtrToStringAnsi(fileNameCharPtr);

                tempInfo += string.Format("{0} - {1},\n", fileName, (ESystemIntegrityFileError)error);
            }

            // File names are copied to managed strings before the result list is freed.
            SysIntegrity_ManifestCheckResult_Free(list);

            if (!string.IsNullOrEmpty(tempInfo))
            {
                info += tempInfo;
                return (int)ESystemIntegrityState.SYS_INTEGR_ST_FAILED;
            }
            return (int)ESystemIntegrityState.SYS_INTEGR_ST_OK;
        }

        /// <summary>
        /// Unlike the local check, this replaces info instead of appending to it. On an agent
        /// failure only a warning is logged, and the state 0 and empty text are returned.
        /// </summary>
        private ESystemIntegrityState checkHostSystemIntegrity(ref string info)
        {
            ESystemIntegrityState ret = 0;
            string tempInfo = string.Empty;

            HostAgent.ExecuteMethod(agent =>
                {
                    var state = agent.GetSystemIntegrityStatus();
                    ret = state.State;

                    foreach (var manifest in state.Manifests)
                    {
                        string fileErrorsInfo = string.Empty;
                        foreach (var error in manifest.FileErrors)
                            fileErrorsInfo += string.Format("{0} - {1},\n", error.FileName, error._Error.ToString());
                        // Each manifest adds its state header followed by its file error lines.
                        tempInfo += string.Format("ManifestState: {0}:\n {1}", manifest.ManifestState.ToString(), fileErrorsInfo);
                    }
                },
                exception =>
                {
                    Log.Warn("Exception while checking system integrity: {0}", exception);
                });

            info = tempInfo;
            return ret;
        }

        /// <summary>
        /// Fills the certificate, the endpoints and, as realm, the host name. Failures are logged
        /// and rethrown.
        /// </summary>
        public NativeBLConnectionInfo GetNativeBlConnectionInfo()
        {
            NativeBLConnectionInfo ret = new NativeBLConnectionInfo();
            HostAgent.ExecuteMethod(
                hostAgent =>
                    {
                        var hostinfo  = hostAgent.GetSelfInfo();
                        ret.Certificate = hostinfo.Certificate;
                        ret.Endpoints = hostinfo.NativeBLEndpoints;
                        ret.Realm = hostinfo.HostName;
                    },
                ex =>
                    {
                        Log.Error(ex, "Could not obtain nativebl connection info");
                        throw ex;
                    }
                );
            return ret;
        }

        public System.MarshalByRefObject ResolveCorbaObject(string acessPoint)
        {
            return AdminHelper.ResolveObject(acessPoint);
        }

        /// <summary>
        /// The commit depends only on the count being 1 before removal. ConfigUnlocked additionally
        /// requires that d was actually in the list and the list is now empty.
        /// </summary>
        internal void RemoveConfigCriticalSection(DisposableImpl d)
        {
            string error = null;
            lock (_lock)
            {
                Log.Info("Exit from section");

                if (_locks.Count == 1)
                {
                    try
                    {
                        AdminHelper.Transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        error = e.ToString();
                    }
                }

                var removed = _locks.Remove(d);
                var handler = _configUnlocked;
                if (handler != null)
                {
                    if (removed && _locks.Count == 0)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }

            // The error event is raised outside _lock, so its handlers can open new sections.
            if (!string.IsNullOrEmpty(error))
            {
                sendApplyingDefferedChangesError(error);
            }
        }

        private event EventHandler _configLocked;
        private event EventHandler _configUnlocked;

        public IAdminClientHelper AdminHelper { get; private set; }

        public Robust<ru.InfraServer.HostAgent> HostAgent { get; private set; }

        /// <summary>
        /// Requests the client package from the host agent and fails with ApplicationException if
        /// no iterator is returned. The destination file is created or truncated and written in
        /// chunks. The iterator is always destroyed, and errors from that are ignored.
        /// </summary>
        public void DownloadInstallerPackage(string destinationFile, PackageDownloadProgressDelegate progress)
        {
            BlobIterator bi = null;

            HostAgent.ExecuteMethod(hostAgent =>
            {
                InstallPackageInfo packageInfo = new InstallPackageInfo();
                packageInfo.OsSysName = "Win32";
                packageInfo.OsVersion = "*";
                packageInfo.OsMachine = Environment.Is64BitProcess ? "x64 6" : "x32";
                packageInfo.InstallType = "Client";

                bi = hostAgent.GetInstallPackage(packageInfo);
            }, 
            e => { throw new ApplicationException("Can't get installer package!", e); });

            if (bi == null)
                throw new ApplicationException("Can't get installer package iterator!");

            using (var fileWriter = new BinaryWriter(File.Open(destinationFile, FileMode.Create)))
            {
                try
                {
                    long length;
                    string hash;
                    string hashAlgo;
                    bi.GetInfo(out length, out hash, out hashAlgo);
                    long offset = 0L;
                    const int chunkSize = 1048576; // 1Mb
                    // For a length of 2,500,000 the chunks are 1048576, 1048576 and 402848 bytes,
                    // reporting progress 41.94, 83.89 and 100. A zero length writes an empty file
                    // and never calls progress.
                    while (offset < length)
                    {
                        var packSize = chunkSize;
                        if (offset + packSize > length)
                        {
                            packSize = (int)(length - offset);
                        }

                        var pack = bi.GetContent(offset, packSize);
                        fileWriter.Write(pack);
                        // Offset advances by the bytes actually returned, so a short chunk is
                        // followed by a request for the rest.
                        offset += pack.Length;

                        progress(Math.Round(offset * 100.0 / length, 2));
                    }
                }
                finally
                {
                    try
                    {
                        bi.Destroy();
                    }
                    catch
                    {
                    }
                }
            }
        }

        public void DisableObjectCollections()
        {
            ObjectCollectionsDisabled = true;
            // Sets the flag first, then turns off offers through the admin helper.
            AdminHelper.OffersManager.DisableOffers();
        }
    }
}
