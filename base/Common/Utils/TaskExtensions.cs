using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// Helpers for tasks nobody waits for.
    /// </summary>
    public static class TaskExtensions
    {
        public static Task CompletedTask => Task.CompletedTask;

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

        /// <summary>
        /// A task that completes when the given one ends, whether it failed or not.
        /// </summary>
        public static async Task IgnoreAllErrors(this Task task)
        {
            try
            {
                await task;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The task's result, or the default value when it fails.
        /// </summary>
        public static async Task<T> IgnoreAllErrorsReturnDefault<T>(this Task<T> task, T defaultValue)
        {
            try
            {
                return await task;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
