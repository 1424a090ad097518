/*
 * System event data for a named node and event type. Data starts as an empty list that callers
 * fill afterwards.
 */
using System.Collections.Generic;
using garvito.ru.ORM;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class SystemEventArgs : System.EventArgs
    {
        public string NodeName;
        public ESystemEventType Type;
        public List<string> Data = new List<string>();

        public SystemEventArgs(string nodeName, ESystemEventType type)
        {
            NodeName = nodeName;
            Type = type;
        }
    }
}
