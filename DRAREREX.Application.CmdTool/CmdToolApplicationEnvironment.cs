/*
 * Adapts parsed command-line options to the application environment contract for a console run.
 * Each public constructor takes one kind of options and fills the other with a fresh default
 * instance, so neither field is null when built through them.
 */
using DRAREREX.Framework.Utility;
using DRAREREX.Framework.Utility.Contracts;
using DRAREREX.Framework.Utility.SystemMonitor;

namespace DRAREREX.Application.CmdTool
{
    class CmdToolApplicationEnvironment : IApplicationEnvironment
    {
        public readonly UserConfigVerbOptions UserConfigVerbOptions;
        public readonly CmdToolOptions CmdToolOptions;

        public CmdToolApplicationEnvironment(CmdToolOptions opts)
            : this(opts, new UserConfigVerbOptions())
        {
        }

        public CmdToolApplicationEnvironment(UserConfigVerbOptions verbOpts)
            : this(new CmdToolOptions(), verbOpts)
        {
        }

        /// <summary>
        /// Both public constructors chain here, so the fields are assigned in one place.
        /// </summary>
        CmdToolApplicationEnvironment(CmdToolOptions opts, UserConfigVerbOptions verbOpts)
        {
            CmdToolOptions = opts;
            UserConfigVerbOptions = verbOpts;
        }

        /// <summary>
        /// These getter-only auto-properties are never assigned, so they keep their defaults: null
        /// for references, false and 0.
        /// </summary>
        public IConnectionCmdOptions ConnectionCmdOptions { get; }

        public string ApplicationName { get; }

        public bool IsTrayIconSupported { get; }

        public string ApplicationSuffix { get; }

        public bool IsStartedWithMonitorParameter { get; }

        public int StartMonitorIndex { get; }

        public int RestApiPort { get; }

        public int AnimationTimerInterval { get; }

        /// <summary>
        /// Reports success without doing any setup work.
        /// </summary>
        public bool InitializeEnvironment() { return true; }

        public ScreenEx StartApplicationScreen {get;}

        public bool IsHardwareAcceleration { get; }
    }
}
