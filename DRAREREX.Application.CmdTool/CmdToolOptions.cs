/*
 * Holds the "--watermark" option, which the CommandLine parser binds to a path string.
 */
using CommandLine;

namespace DRAREREX.Application.CmdTool
{
    public class CmdToolOptions
    {
        [Option("watermark", HelpText = "Parameter for starting Watermark utility instead of application "), ]
        public string WatermarkCheckingPath { get; set; }
    }
}
