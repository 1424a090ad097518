using System.Text.RegularExpressions;

namespace DRAREREX.Framework.UI.Utility
{
    /// <summary>
    /// Checks a domain's (or a server's) new name: 1 to 63 Latin letters, digits, '-', '_' and '.', beginning
    /// with a letter, a digit or '_' and ending with neither '-' nor '.'.
    /// </summary>
    public class DomainNameValidator
    {
        private static readonly Regex _allowed = new Regex(@"^[A-Za-z0-9_]([A-Za-z0-9_.-]{0,61}[A-Za-z0-9_])?$");

        /// <summary>The error message given when the name breaks the rules, else an empty string.</summary>
        public string Validate(string name, string errorMessage)
        {
            return name != null && _allowed.IsMatch(name) ? string.Empty : errorMessage;
        }
    }
}
