/*
 * Lists the configuration repository's revisions and reverts to the one picked on the page. All
 * repository work goes through ngpsh, using the name service address from the facade's Url and the
 * configRepo command prefix. On construction, the revinfo output is parsed into pairs of revision
 * id and display text, which are loaded into the page. GetNextState disposes the facade, closes
 * the main windows of processes named Arkiv and reverts to the chosen revision. It reports OK only
 * if the command printed nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using DRAREREX.Application.BackupTool.Contracts;
using DRAREREX.Application.BackupTool.Factory;
using DRAREREX.Application.BackupTool.Pages;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.Utility;
using System;
using DRAREREX.Framework.Utility.DependencyInjector;

namespace DRAREREX.Application.BackupTool.States
{
    public sealed class RevertState : AbstractState<RevertPage>
    {
        public static readonly string[] INFRA_SERVICES = new[] { "PORTAUDIO_MMSS_Device.0", "MMFileDiscovery.0", "IPINT30_IP_MMSS_Device.0", "PortDiscovery.0", "Discovery.0", "FileBrowser.0" };
        IBackupBusinessLayerFacade _businessLayerFacade;
        string _businessLayerFacadeURL;
        string _configRepo;
        Predicate<string> _firstRevisionChecker;
        Predicate<string> _firstRevisionCheckerObsolete;

        public RevertState(RevertPage page, IState previousState, StatesFactory statesFactory, IBackupBusinessLayerFacade bl, string configRepo, Predicate<string> firstRevisionChecker, Predicate<string> firstRevisionCheckerObsolete = null) : base(page, previousState, statesFactory)
        {
            _businessLayerFacade = bl;
            // The URL is copied here because doRevert disposes and clears the facade before the
            // final ngpsh call, which still needs the address.
            _businessLayerFacadeURL = bl.Url;
            _configRepo = configRepo;
            _firstRevisionChecker = firstRevisionChecker;
            _firstRevisionCheckerObsolete = firstRevisionCheckerObsolete;
            SetNextStateAvailability(false);
            page.PageUpdated += page_PageUpdated;
            // Revisions are loaded synchronously in the constructor, so creating this state runs
            // ngpsh revinfo.
            doLoadRevisions(page);
        }

        public static bool FirstRevisionChecker(string line)
        {
            return line.Contains("last infraService:");
        }

        public static bool FirstRevisionCheckerObsolete(string line)
        {
            // True for a line containing "Created (", then one of the INFRA_SERVICES names and a
            // closing parenthesis.
            return INFRA_SERVICES.Any(service => line.Contains("Created (" + service + ")"));
        }

        private string execCommand(string command)
        {
            string output, error;
            if (!RunCommand("ngpsh", string.Format("-ORBInitRef NameService=corbaloc:{0}/NameService --command {1} {2}", _businessLayerFacadeURL, _configRepo, command), out output, out error))
            {
                Log.Error("[RevertState]: RunCommand ngpsh {0} returned error: [{1}]", command, error);
            }

            // The output is returned when it has any non-whitespace text; otherwise the error text
            // is returned, whether or not the command succeeded.
            return string.IsNullOrWhiteSpace(output) ? error : output;
        }

        private void doLoadRevisions(RevertPage page)
        {
            var info = execCommand("revinfo");

            var revisions = new List<Pair<string, string>>();
            doLoadRevisionsBody(info, revisions);

            page.LoadRevisions(revisions);
        }

        private void doLoadRevisionsBody(string data, List<Pair<string, string>> revisions)
        {
            if (data == null)
            {
                Log.Error("[RevertState]: revisions info is null");
                return;
            }

            var revinfo = data.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            var infraStart = 0;

            if (_firstRevisionChecker != null)
            {
                var revinfoList = new List<string>(revinfo);
                // The last line matching the checker marks where listing starts; the obsolete
                // checker is tried only when that search finds nothing.
                if ((infraStart = revinfoList.FindLastIndex(_firstRevisionChecker)) == -1)
                {
                    if (_firstRevisionCheckerObsolete == null || (infraStart = revinfoList.FindLastIndex(_firstRevisionCheckerObsolete)) == -1)
                    {
                        Log.Error("[RevertState]: there is no commit to revert on empty configuration");
                    }
                }
            }

            if (revinfo.Length == 0)
            {
                Log.Error("[RevertState]: revisions info is empty");
                return;
            }

            // Skip keeps the marker line itself. When both searches fail, infraStart stays -1, and
            // Skip with a negative count keeps every line; with no checker at all it stays 0.
            foreach (var line in revinfo.Skip(infraStart))
            {
                // Only the first revision actually added is flagged, so its text reads Empty
                // configuration instead of the line's description.
                var item = getRevision(line, !revisions.Any());
                if (item != null)
                {
                    revisions.Add(item);
                }
            }
        }

        private static Pair<string, string> getRevision(string line, bool emptyConfiguration)
        {
            string[] items = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Tokens equal to --> are ignored, and the second part is the next token that differs
            // from the first.
            string firstPart = items.FirstOrDefault(o => o != "-->");
            string secondPart = items.FirstOrDefault(o => o != "-->" && o != firstPart);

            double sec;
            // For a line whose first tokens are x:7 and 1600000000.5, the key is 7, the text after
            // the first colon, and the seconds are turned into local time. A line whose second
            // token is not a number gives null and is dropped.
            if (firstPart != null && secondPart != null && Double.TryParse(secondPart, out sec))
            {
                var time = sec.ToLocalTime();
                return new Pair<string, string>(firstPart.Split(':').ToArray()[1],
                                                time.ToShortDateString() + " " + time.ToLongTimeString() + "      " + (emptyConfiguration ? "Empty configuration" : line.Substring(40).Trim()));
            }

            return null;
        }

        public override IState GetNextState()
        {
            var rev = TypedPage.Revision;
            // The command's text is trimmed, and the revert counts as OK only if nothing remains.
            var error = DoAsync(() => doRevert(rev), StringResources.BackupTool_Revert_InProgress).Trim();
            return StatesFactory.GetOperationResultState(StringResources.BackupTool_Revert_PageDescription,
                                                         string.IsNullOrEmpty(error)
                                                             ? StringResources.BackupTool_Revert_OperationResult_Ok
                                                             : StringResources.BackupTool_Revert_OperationResult_Failed + "\n" + error);
        }

        private string doRevert(string rev)
        {
            if (_businessLayerFacade != null)
            {
                _businessLayerFacade.Dispose();
                // Clearing the field keeps a second call from disposing the facade again.
                _businessLayerFacade = null;
            }

            Process.GetProcessesByName("Arkiv").ForEach(o => o.CloseMainWindow());
            return execCommand(string.Format("revert {0} \"Reverted config\"", rev));
        }

        void page_PageUpdated(object o, EventArgs e)
        {
            SetNextStateAvailability(TypedPage.Revision != string.Empty);
        }
    }
}
