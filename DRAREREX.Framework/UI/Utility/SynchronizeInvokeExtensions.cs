using System;
using System.ComponentModel;

namespace DRAREREX.Framework.UI.Utility
{
    public static class SynchronizeInvokeExtensions
    {
        /// <summary>Runs the action on the invoker's (UI) thread and waits for it; on that thread it runs at once.</summary>
        public static void SyncMarshalToUIThreadIfRequired(this ISynchronizeInvoke invoker, Action action)
        {
            if (invoker.InvokeRequired)
                invoker.Invoke(action, null);
            else
                action();
        }
    }
}
