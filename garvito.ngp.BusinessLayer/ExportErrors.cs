/*
 * ExportError takes any message, while AlreadyStarted, BadSources, NotStarted and NotCompleted
 * each supply a fixed one. Callers can catch ExportError to handle all of these errors, or catch a
 * subclass to handle one case.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
    public class ExportError : Exception
    {
        public ExportError(string error)
            : base(error)
        {
        }
    }

    public class AlreadyStarted : ExportError
    {
        public AlreadyStarted()
            : base("The process is started already.")
        {
        }
    }

    public class BadSources : ExportError
    {
        public BadSources()
            : base("Bad sources to export.")
        {
        }
    }

    public class NotStarted : ExportError
    {
        public NotStarted()
            : base("The process has not been started.")
        {
        }
    }

    public class NotCompleted : ExportError
    {
        public NotCompleted()
            : base("The process has not been completed.")
        {
        }
    } 
}
