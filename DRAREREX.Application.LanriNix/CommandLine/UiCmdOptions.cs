/*
 * Receives options through CommandLine attribute binding and validates numeric values in their
 * setters, throwing System.Exception for out-of-range input. ApplicationEnvironment substitutes a
 * default when RestApiPort is 0.
 */
using CommandLine;
using DRAREREX.Framework.Utility.Contracts;

namespace DRAREREX.Application.LanriNix.CommandLine
{
    public class UiCmdOptions : IConnectionCmdOptions
    {
        int _startMonitorIndex;
        int _restApiPort;
        int _animationTimerInterval;

        /// <summary>
        /// MemberwiseClone copies every field, so the copy holds the same validated numbers and
        /// shares the immutable string references.
        /// </summary>
        public UiCmdOptions ShallowCopy()
        {
            return (UiCmdOptions)this.MemberwiseClone();
        }

        [Option]
        public string Login { get; set; }

        [Option]
        public string Password { get; set; }

        [Option]
        public string Server { get; set; }
        
        [Option("safe")]
        public bool SafeMode { get; set; }

        [Option("monitor", HelpText = "Parameter for starting multiple instances of application on choosed monitor. Values: 0, 1, 2 .... Default: 0.")]
        public int StartMonitorIndex
        {
            get { return _startMonitorIndex; }
            set
            {
                // Zero is accepted and means the first monitor, with no name suffix.
                if (value < 0)
                {
                    throw new System.Exception(string.Format("Illegal value '{0}'", value));
                }

                _startMonitorIndex = value;
            }
        }

        [Option("rest_api_port", HelpText = "Parameter for starting REST API service.")]
        public int RestApiPort
        {
            get { return _restApiPort; }
            set
            {
                // The upper bound is ushort.MaxValue (65535), the highest TCP port. 0 is allowed
                // and means the default port.
                if (value < 0 || value > ushort.MaxValue)
                {
                    throw new System.Exception(string.Format("Illegal value '{0}': min={1}, max={2}", value, 0, ushort.MaxValue));
                }

                _restApiPort = value;
            }
        }

        [Option("timer_interval")]
        public int AnimationTimerInterval
        {
            get { return _animationTimerInterval; }
            set
            {
                if (value < 0)
                {
                    throw new System.Exception(string.Format("Illegal value '{0}'", value));
                }

                _animationTimerInterval = value;
            }
        }

        /// <summary>
        /// Unlike the other numeric options, this one has no range check, so any int is stored.
        /// </summary>
        [Option("statistics_port")]

        public int StatisticsPort { get; set; }
    }
}
