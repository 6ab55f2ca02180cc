/*
 * Runs action through the blocking Invoke when control needs marshalling, otherwise inline on the
 * current thread, including when control is null.
 */
using System;
using System.ComponentModel;

namespace Utilities
{
    public static class Run
    {
        public static void OnUiThread(ISynchronizeInvoke control, Action action)
        {
            if (control != null && control.InvokeRequired)
            {
                control.Invoke(action, null);
            }
            else
            {
                action();
            }
        }
    }
}
