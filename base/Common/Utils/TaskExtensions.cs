using System.Diagnostics;
using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// Helpers for tasks nobody waits for.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// Lets the task run on without waiting for it; a failure is written to the trace output
        /// instead of going unobserved.
        /// </summary>
        public static void Forget(this Task task)
        {
            if (task == null)
            {
                return;
            }

            task.ContinueWith(
                faulted => Trace.TraceError("A task nobody waited for failed: {0}", faulted.Exception),
                TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
