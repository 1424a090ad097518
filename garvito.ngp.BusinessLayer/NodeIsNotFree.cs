/*
 * Three parameterless exception types with no message or extra data, so handlers tell them apart
 * only by type.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
    public class FailedException : Exception
    {
        public FailedException()
            : base()
        { }
    }

    public class NodeIsNotReachable : Exception
    {
        public NodeIsNotReachable()
            : base()
        { }
    }

    public class NodeIsNotFree : Exception
    {
        public NodeIsNotFree()
            : base()
        { }
    }
}
