/*
 * Event data holding a sequence of received event strings, stored by reference and exposed
 * read-only.
 */
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer
{
    public class GrpcEventReceivedEventArgs : EventArgs
    {
        public IEnumerable<string> Events { get; private set; }
        public GrpcEventReceivedEventArgs(IEnumerable<string> events)
        {
            Events = events;
        }
    }
}
