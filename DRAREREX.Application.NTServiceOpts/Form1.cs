/*
 * Shows and edits the host's start-up options, which live in the registry as one space-separated
 * string of "--key" or "--key=value" tokens. At start-up the string is parsed into key/value
 * pairs, and four known keys are copied into the controls. On save the input is checked, and the
 * registry is parsed again so that the edited values can be merged over every stored option,
 * including options the form doesn't show. The rebuilt string is written back, and then the host
 * service is stopped and started.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;
using DRAREREX.Framework.Utility;
using System.Diagnostics;
using System.Security;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using LocalizableResources = DRAREREX.Framework.UI.LocalizableResources;

namespace DRAREREX.Application.NTServiceOpts
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// InitializeComponent must run first, because localize and loadData write to controls it
        /// creates.
        /// </summary>
        public Form1()
        {
            Log.Info("[Form]: Initialize form components");
            InitializeComponent();

            localize();

            loadData();
        }

        /// <summary>
        /// Replaces the designer's placeholder texts and clears the status label.
        /// </summary>
        private void localize()
        {
            Log.Info("[Form]: Localize form");
            this.Text = LocalizableResources.StringResources.NTServiceOpts;
            _btnSave.Text = LocalizableResources.StringResources.Global_Save;
            _labelNgpPortBase.Text = LocalizableResources.StringResources.Ngp_port_base;
            _labelNgpPortSpan.Text = LocalizableResources.StringResources.Ngp_port_span;
            _labelNgpIfaceWhitelist.Text = LocalizableResources.StringResources.Ngp_iface_whitelist;
            _labelNgpAltAddr.Text = LocalizableResources.StringResources.Ngp_alt_addr;
            _labelMessage.Text = string.Empty;
        }

        /// <summary>
        /// Keys other than the four below are ignored. A key that is absent leaves the designer
        /// default in place, for example a port span of 30.
        /// </summary>
        private void loadData()
        {
            Log.Info("[Form]: Load data from registry");
            foreach (var item in GetRegistryNTServiceOpts())
            {
                Log.Info("load data item key={0}, value={1}", item.Key, item.Value);
                switch (item.Key)
                {
                    // int.Parse needs an integer string, and the number must lie within the
                    // control's Minimum and Maximum (0 to 65535 for the base, 30 to 65505 for the
                    // span).
                    case "ngp-port-base":
                        _ngpPportBase.Value = int.Parse(item.Value);
                        break;
                    case "ngp-port-span":
                        _ngpPortSpan.Value = int.Parse(item.Value);
                        break;
                    case "ngp-iface-whitelist":
                        _ngpIfaceWhitelist.Text = item.Value;
                        break;
                    case "ngp-alt-addr":
                        _ngpAltAddr.Text = item.Value;
                        break;
                }
            }
        }

        private void btn_save_Click(object sender, EventArgs e)
        {
            Log.Info("[Form]: Save data started");
            if (string.Empty.In(_ngpIfaceWhitelist.Text))
            {
                MessageBox.Show(LocalizableResources.StringResources.NTServiceOpts_emtpyFields);
                return;
            }

            // The options are joined with spaces and parsed with a pattern whose value stops at
            // whitespace and whose keys start with "--". Either symbol in a value would therefore
            // split it into other options when it is read back.
            var forbiddenSymbols = new[] { "--", " " };
            if (forbiddenSymbols.Any(x => _ngpIfaceWhitelist.Text.Contains(x) || _ngpAltAddr.Text.Contains(x)))
            {
                MessageBox.Show(
                    string.Format(
                        LocalizableResources.StringResources.NTServiceOpts_forbiddenSymbols,
                        string.Join(", ", forbiddenSymbols.Select(x => string.Format("\"{0}\"", x)))));
                return;
            }

            try
            {
                // The registry is written before the restart, so the service starts with the new
                // string.
                RegistryHelper.SetNGPNTServiceOpts(getResultReestrString());
                _labelMessage.Text = LocalizableResources.StringResources.TrayTool_Stop;
                _labelMessage.Refresh();
                
                Log.Info("[Form]: Stopping the server");
                // runCommand shows its own error and returns false. Only the start result is
                // checked, because stopping a service that isn't running also fails. "/y" answers
                // yes to stopping dependent services.
                runCommand("net.exe", "stop Ark_Host_Service /y");

                _labelMessage.Text = LocalizableResources.StringResources.TrayTool_Starting;
                _labelMessage.Refresh();

                Log.Info("[Form]: Starting the server");
                if (!runCommand("net.exe", "start Ark_Host_Service"))
                {
                    _labelMessage.Text = string.Empty;
                    Log.Info("[Form]: Starting the server failed");
                    return;
                }

                _labelMessage.Text = LocalizableResources.StringResources.SaveInfoPanel_SaveProcessCompleted;
                Log.Info("[Form]: Server started");
            }
            catch (SecurityException ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Example: the stored string "--ngp-port-base=7000 --debug", with span 30, whitelist eth0
        /// and an empty alternate address, yields tokens for base 7000, debug, span 30 and
        /// whitelist eth0. ToDictionary throws if the stored string repeats a key.
        /// </summary>
        private string getResultReestrString()
        {
            List<string> lst = new List<string>();
            var registryOptsDict = GetRegistryNTServiceOpts().ToDictionary(x => x.Key, y => y.Value);
            registryOptsDict["ngp-port-base"] = _ngpPportBase.Value.ToString();
            registryOptsDict["ngp-port-span"] = _ngpPortSpan.Value.ToString();
            registryOptsDict["ngp-iface-whitelist"] = _ngpIfaceWhitelist.Text;

            // An empty address drops the option completely rather than writing it with an empty
            // value.
            if (string.IsNullOrEmpty(_ngpAltAddr.Text))
            {
                registryOptsDict.Remove("ngp-alt-addr");
            }
            else
            {
                registryOptsDict["ngp-alt-addr"] = _ngpAltAddr.Text;
            }

            foreach (var opt in registryOptsDict)
            {
                // Empty values are written as bare "--key" flags, which matches the optional
                // "=value" part of the parse pattern.
                string res = string.IsNullOrEmpty(opt.Value) ? "--{0}" : "--{0}={1}";
                lst.Add(string.Format(res, opt.Key, opt.Value));
            }
                
            return string.Join(" ", lst);
        }

        /// <summary>
        /// The iterator is lazy, so the registry is read again on each enumeration.
        /// "--ngp-port-base=7000 --flag" yields (ngp-port-base, 7000) and (flag, ""). Text that
        /// doesn't start with "--" is skipped.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> GetRegistryNTServiceOpts()
        {
            string ngpSOpts = RegistryHelper.GetNGPNTServiceOpts();
            Log.Info("registry string NGPNTServiceOpts = [{0}]", ngpSOpts);
            foreach (Match match in Regex.Matches(ngpSOpts, @"--([\w-]+)(?:=(\S*))?"))
            {
                yield return new KeyValuePair<string, string>(match.Groups[1].Value, match.Groups[2].Value);
            }
        }

        /// <summary>
        /// The "runas" verb with shell execute asks for elevation. WaitForExit blocks the UI thread
        /// until the process ends. A failure to start, such as a declined elevation prompt, is
        /// shown in a message box and returns false.
        /// </summary>
        private bool runCommand(string command, string param)
        {
            var p = new ProcessStartInfo(command, param)
                        {
                            UseShellExecute = true,
                            WindowStyle = ProcessWindowStyle.Hidden,
                            Verb = "runas"
                        };
            try
            {
                using (var process = Process.Start(p))
                {
                    process.WaitForExit();
                    return process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return false;
        }
    }
}
