/*
 * Runs a hidden form whose only visible part is a tray icon, refreshed by a timer from the state
 * of Windows services, with a menu that launches tools or starts and stops services. The
 * constructor loads the localized resources and icons, builds the designer controls, then starts
 * the timer. On each tick, timer_Tick reads the self-diagnostics service status, and also the host
 * service status when the supervisor service cannot be read. It then sets the icon, tooltip,
 * polling rate and menu enablement. Click handlers pass executable paths or net.exe arguments to
 * runCommand, and the self-diagnostics item uses the status saved by the last tick to choose start
 * or stop.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using DRAREREX.Application.Common;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.ThemeManagement;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.Utility.Logging;

namespace DRAREREX.Application.TrayTool
{
    public partial class TrayForm : Form
    {
        /// <summary>
        /// Frame counter for the pending-state animation, advanced once per tick while the host
        /// service is in a pending state.
        /// </summary>
        private int _count;
        private Icon _tray_launchIco { get; set; }
        private Icon _tray_stoppedIco { get; set; }
        private Icon[] _tray_normalIco { get; set; }
        private Icon _tray_errorIco { get; set; }

        /// <summary>
        /// Host service status from the last tick, used to enable the Start and Stop items.
        /// </summary>
        ServiceControllerStatus _status;
        /// <summary>
        /// Self-diagnostics status from the last tick; the click handler reads it to choose between
        /// "start" and "stop".
        /// </summary>
        ServiceControllerStatus _selfDiagStatus;

        ResourceManager _resources;
        private readonly ConfigurationStorage _configurationStorage;

        private const int NORMAL_ICON_STATE_COUNT = 20;
        private const int NORMAL_INTERVAL = 1000;
        private const int OFTEN_INTERVAL = 100;

        #region Paths

        /// <summary>
        /// Cache for AssemblyDir, filled on first read from the executing assembly's location so
        /// tools are found next to this executable whatever the current directory is.
        /// </summary>
        private string _path;
        private string AssemblyDir
        {
            get
            {
                if (string.IsNullOrEmpty(_path))
                {
                    _path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                }
                return _path;
            }
        }

        private readonly string NgpDiagnosticName = "NGP_Self_Diagnostics";
        public readonly string NgpSupervisorName = "NGP_Supervisor";
        /// <summary>
        /// Polls every NORMAL_INTERVAL ms; timer_Tick switches it to OFTEN_INTERVAL while a service
        /// is pending so the animation runs at 10 frames per second.
        /// </summary>
        private readonly Timer _timer = new Timer { Interval = NORMAL_INTERVAL };

        #endregion

        #region CPU
        /// <summary>
        /// Last ten CPU samples, newest at index 0; slots not yet filled stay 0 and count toward
        /// the average.
        /// </summary>
        private double[] _cpuUsage = new double[10];
        PerformanceCounter myAppCpu = new PerformanceCounter("Processor", "% Processor Time", "_Total");
        #endregion

        public TrayForm()
        {

            // initThemeManager must run before InitializeComponent because the designer code
            // assigns _tray_errorIco to the tray icon, so the icons have to be loaded first.
            _configurationStorage = AppRunInitializer.InitConfigurationStorage(true);
            initThemeManager(_configurationStorage);
            InitializeComponent();
            
            setMenuItemsText();

            //icon
            this.Icon = this._tray_launchIco;

            // The timer is started last, after every control and icon the tick handler touches
            // exists.
            _timer.Tick += timer_Tick;
            _timer.Start();
        }

        private void setMenuItemsText()
        {
            try
            {
                toolStripMenuRunClient.Text = StringResources.TrayTool_GUIFormat("Arkiv");
                toolStripMenuSelfDiagService.Text = StringResources.TrayTool_StartSelfDiagnostic;
                // Stays disabled until a tick has read the self-diagnostics status and found it
                // Running, Stopped or Paused.
                toolStripMenuSelfDiagService.Enabled = false;
                toolStripMenuLSActivate.Text = StringResources.TrayTool_Activate;
                toolStripMenuCollectLogs.Text = StringResources.TrayTool_Logs;
                toolStripMenuBackupRestore.Text = StringResources.TrayTool_BackupRestore;
                toolStripMenuSrvStart.Text = StringResources.TrayTool_Start;
                toolStripMenuSrvStop.Text = StringResources.TrayTool_Stop;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "TrayTool menu creation error");
            }
        }

        private void initThemeManager(ConfigurationStorage configurationStorage)
        {
            AppRunInitializer.InitializeLocalization(configurationStorage);
            configurationStorage.ConfigurationChanged += configurationStorage_ConfigurationChanged;

            var themeManager = AppRunInitializer.InitThemeManager(configurationStorage);
            _resources = AppRunInitializer.InitResourceManager(themeManager);
            // Each resource bitmap is turned into an Icon through a native icon handle.
            _tray_launchIco = getIconFromResource(DRAREREX.Framework.UI.OEM.Properties.OemResources.tray_launch);
            _tray_stoppedIco = getIconFromResource(DRAREREX.Framework.UI.OEM.Properties.OemResources.tray_stopped);
            _tray_errorIco = getIconFromResource(DRAREREX.Framework.UI.OEM.Properties.OemResources.tray_error);

            var iconList = new System.Collections.Generic.List<Icon>();
            for (int i = 0; i < NORMAL_ICON_STATE_COUNT; i++)
            {
                // The d5 format pads the frame index to five digits, so frame 7 loads the resource
                // named tray_normal_00007; frames 0 to 19 form the animation.
                var img = (Bitmap)DRAREREX.Framework.UI.OEM.Properties.OemResources.ResourceManager.GetObject(String.Format("tray_normal_{0:d5}", i));
                iconList.Add(getIconFromResource(img));
            }

            _tray_normalIco = iconList.ToArray();
        }

        void configurationStorage_ConfigurationChanged(object sender, EventArgs e)
        {
            // The handler body is queued with BeginInvoke so it runs on the form's UI thread,
            // where the menu items and tray icon are changed.
            Action action = () =>
            {
                var cultureInfo = LocalizationManager.GetApplicationCulture(_configurationStorage.CultureName);

                // Only reacts when the culture really changed; other configuration changes leave
                // the UI alone.
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name != cultureInfo.Name)
                {
                    LocalizationManager.InitThreadLocalization(_configurationStorage.CultureName, _configurationStorage.CalendarType);
                    setMenuItemsText();
                    // Calls the tick at once because setMenuItemsText has just disabled the
                    // self-diagnostics item and reset texts; the tick restores them with the new
                    // language.
                    timer_Tick(_timer, EventArgs.Empty);
                }
            };

            this.BeginInvoke(action);
        }

        Icon getIconFromResource(Bitmap bitmap)
        {
            return Icon.FromHandle(bitmap.GetHicon());
        }

        /// <summary>
        /// Both status reads are wrapped in try blocks so one failed poll never stops the timer; a
        /// missing self-diagnostics service simply leaves its item as it was.
        /// </summary>
        void timer_Tick(object o, EventArgs e)
        {
            //Diagnostic_Service status
            try
            {
                using (var scDiagService = new ServiceController(NgpDiagnosticName))
                {
                    _selfDiagStatus = scDiagService.Status;
                    // Pending states leave the item disabled, so no start or stop is sent while
                    // the service is changing state.
                    toolStripMenuSelfDiagService.Enabled = _selfDiagStatus == ServiceControllerStatus.Running || _selfDiagStatus == ServiceControllerStatus.Stopped || _selfDiagStatus == ServiceControllerStatus.Paused;
                    toolStripMenuSelfDiagService.Text = (_selfDiagStatus == ServiceControllerStatus.Running) ? StringResources.TrayTool_StopSelfDiagnostic : StringResources.TrayTool_StartSelfDiagnostic;
                }
            }
            catch (Exception)
            {
                //ignored
            }

            try
            {
                // ServiceController.Status throws when the named service is not installed, so
                // ngpStatus stays null exactly when the supervisor service cannot be queried.
                ServiceControllerStatus? ngpStatus = null;
                using (var scNgpService = new ServiceController(NgpSupervisorName))
                {
                    try
                    {
                        ngpStatus = scNgpService.Status;
                    }
                    catch (Exception)
                    {
                    }
                }

                // When the supervisor status can be read, this whole block is skipped and the
                // icon, tooltip and Start/Stop items keep their previous values.
                if (ngpStatus == null)
                {
                    using (var scService = new ServiceController("Ark_Host_Service"))
                    {
                        switch (_status = scService.Status)
                        {
                            case ServiceControllerStatus.Running:
                                // Shifts the history one slot toward the end, dropping the oldest
                                // sample, so index 0 is free for the new reading.
                                for (int i = 9; i > 0; --i)
                                {
                                    _cpuUsage[i] = _cpuUsage[i - 1];
                                }
                                // The counter reports total CPU across all processors, and a
                                // PerformanceCounter's first NextValue returns 0, so the first
                                // running tick adds a zero sample.
                                _cpuUsage[0] = myAppCpu.NextValue();
                                _trayIcon.Icon = _tray_launchIco;
                                _timer.Interval = NORMAL_INTERVAL;
                                // The sum is truncated to an int before the integer division, so
                                // samples 12.5, 8.0 and eight zeros give 20 / 10 = 2%.
                                _trayIcon.Text = StringResources.TrayTool_Started + " | " + String.Format("{0}%", (int)_cpuUsage.Sum() / 10);
                                break;
                            case ServiceControllerStatus.StopPending:
                                _trayIcon.Text = StringResources.TrayTool_StopPending;
                                _timer.Interval = OFTEN_INTERVAL;
                                // The pre-increment followed by modulo 20 cycles through frames 1
                                // to 19, then 0, then back to 1 on each fast tick.
                                _trayIcon.Icon = _tray_normalIco[++_count % NORMAL_ICON_STATE_COUNT];
                                break;
                            case ServiceControllerStatus.StartPending:
                                _trayIcon.Text = StringResources.TrayTool_Starting;
                                _timer.Interval = OFTEN_INTERVAL;
                                _trayIcon.Icon = _tray_normalIco[++_count % NORMAL_ICON_STATE_COUNT];
                                break;
                            case ServiceControllerStatus.PausePending:
                            case ServiceControllerStatus.ContinuePending:
                                // Pause and continue transitions animate like the other pending
                                // states but leave the tooltip text unchanged.
                                _trayIcon.Icon = _tray_normalIco[++_count % NORMAL_ICON_STATE_COUNT]; _timer.Interval = OFTEN_INTERVAL;
                                break;
                            case ServiceControllerStatus.Stopped:
                            case ServiceControllerStatus.Paused:
                                _timer.Interval = NORMAL_INTERVAL;
                                _trayIcon.Icon = _tray_stoppedIco;
                                _trayIcon.Text = StringResources.TrayTool_Stopped;

                                break;
                        }

                        // Start is enabled only when the service is Stopped or Paused, and Stop
                        // only when it is Running, so neither can be issued during a pending
                        // state.
                        toolStripMenuSrvStart.Enabled = _status == ServiceControllerStatus.Stopped || _status == ServiceControllerStatus.Paused;
                        toolStripMenuSrvStop.Enabled = _status == ServiceControllerStatus.Running;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "TrayTool 'timer_Tick' general error");
            }

        }


        #region Command

        /// <summary>
        /// Returns true when Process.Start does not throw and false after logging otherwise; it
        /// never waits for the process, and the callers ignore the result.
        /// </summary>
        private bool runCommand(string command, string param, bool adminLevel = false)
        {
            ProcessStartInfo processStartInfo = null;

            if (adminLevel)
            {
                // The runas verb requires UseShellExecute and asks for elevation; if the user
                // declines the prompt, Process.Start throws, and the exception is logged below.
                processStartInfo = new ProcessStartInfo(command, param)
                {
                    UseShellExecute = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Verb = "runas",
                };
            }
            else
            {
                processStartInfo = new ProcessStartInfo(command, param);
                // Tool launches pass an empty param and keep the default shell start; commands
                // with arguments run without a window and with redirected output.
                if (param != string.Empty)
                {
                    processStartInfo.UseShellExecute = false;
                    processStartInfo.RedirectStandardOutput = true;
                    processStartInfo.CreateNoWindow = true;
                }
            }

            try
            {
                Process.Start(processStartInfo);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error while run command '{0}' with params '{1}' (admin = {2})", command, param, adminLevel);
            }
            
            return false;
        }

        private void toolStripMenuRunClient_Click(object sender, EventArgs e)
        {
            runCommand(Path.Combine(AssemblyDir, "Arkiv.exe"), string.Empty);
        }

        private void toolStripMenuLSActivate_Click(object sender, EventArgs e)
        {
            runCommand(Path.Combine(AssemblyDir, "LicenseTool.exe"), string.Empty);
        }

        private void toolStripMenuCollectLogs_Click(object sender, EventArgs e)
        {
            runCommand(Path.Combine(AssemblyDir, "Support.exe"), string.Empty);
        }

        private void toolStripMenuBackupRestore_Click(object sender, EventArgs e)
        {
            runCommand(Path.Combine(AssemblyDir, "BackupTool.exe"), string.Empty);
        }

        private void toolStripMenuSelfDiagService_Click(object sender, EventArgs e)
        {
            var param = _selfDiagStatus == ServiceControllerStatus.Running ? "stop" : "start";
            // Elevated net.exe starts or stops the self-diagnostics service based on the status
            // read at the last tick, which can be up to one interval old.
            runCommand("net.exe", param + " " + NgpDiagnosticName, true);
        }

        private void toolStripMenuSrvStart_Click(object sender, EventArgs e)
        {
            runCommand("net.exe", "start Ark_Host_Service", true);
        }

        private void toolStripMenuSrvStop_Click(object sender, EventArgs e)
        {
            // The /y switch makes net.exe confirm stopping dependent services without asking,
            // since no console is shown.
            runCommand("net.exe", "stop Ark_Host_Service /y", true);
        }

        #endregion

        #region Tray icon actions

        private void trayIcon_MouseUp(object sender, MouseEventArgs e)
        {
            // The Run Client item is disabled while any process named Arkiv exists, so a second
            // client cannot be opened from the menu.
            toolStripMenuRunClient.Enabled = !Process.GetProcessesByName("Arkiv").Any();

            if ( e.Button == MouseButtons.Left )
            {
                // NotifyIcon shows its context menu only on right click; left click opens the same
                // menu at the pointer (Mono's NotifyIcon has no non-public ShowContextMenu to invoke).
                _trayMenu.Show(Cursor.Position);
            }
        }

        #endregion

        private void TrayForm_Shown(object sender, EventArgs e)
        {
            // Removing the border, minimizing and hiding the form once it is shown leaves the tray
            // icon as the only visible element.
            this.FormBorderStyle = FormBorderStyle.None;
            this.WindowState = FormWindowState.Minimized;
            this.Visible = false;
        }
    }
}
