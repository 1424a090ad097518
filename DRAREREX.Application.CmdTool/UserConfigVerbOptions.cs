/*
 * Describes the "userconfig" verb: a get or set command, then a property name and an optional
 * value, all bound by position.
 */
using CommandLine;
using DRAREREX.Framework.UI.Utility;

namespace DRAREREX.Application.CmdTool
{
    [Verb("userconfig", HelpText = "User Config")]
    public class UserConfigVerbOptions
    {
        /// <summary>
        /// Position 0 must parse to one of the enum names, Get or Set.
        /// </summary>
        [Value(0, MetaName = "Command", MetaValue = "get|set", Required = true)]
        public UserConfigCommand Command { get; set; }

        [Value(1, MetaName = "PropertyName", MetaValue = "<str>", Required = true,
            HelpText = "See 'user.config'.\nNOTE: Only 'CultureName' is available at the present time.")]
        public string PropertyName { get; set; }

        /// <summary>
        /// This value is not required, so it stays null when omitted.
        /// </summary>
        [Value(2, MetaName = "PropertyValue", MetaValue = "<str>",
            HelpText = "Applicable in case of UserConfigCommand='set')")]
        public string PropertyValue { get; set; }
    }

    public enum UserConfigCommand
    {
        Get,
        Set,
    }
}
