using System;

namespace DRAREREX.Framework.Utility
{
    /// <summary>An error with a message for the log and one for the user, in the program's language.</summary>
    public class LocalizedException : Exception
    {
        public string LocalizedMessage { get; }

        public LocalizedException(string message, string localizedMessage)
            : this(message, localizedMessage, null)
        {
        }

        public LocalizedException(string message, string localizedMessage, Exception innerException)
            : base(message, innerException)
        {
            LocalizedMessage = localizedMessage;
        }
    }
}
