/*
 * Create builds every entry with the same object kind, trigger and presentation ids, so start,
 * error and finish differ only in action and extra fields. The step field holds whatever
 * SetCurrentStep last stored. Until that is called, it is default(SyncStep).
 */
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;

namespace JalleRio.Windows.Core.Utils.Sync
{
    /// <summary>
    /// Logs a sync command: its start, the step it reached and how it ended.
    /// </summary>
    public class SyncLogCoordinator
    {
        private readonly IStructuredLogging structuredLogging;
        private readonly LorvinoDescriptor lorvinoDescriptor;
        private readonly ActionLogFieldValues startAction;
        private readonly TriggerLogFieldValues trigger;
        /// <summary>
        /// Read by the error and finish entries, so the finish entry names the last step set before
        /// the command ended.
        /// </summary>
        private SyncStep currentStep;

        public SyncLogCoordinator(IStructuredLogging structuredLogging, LorvinoDescriptor lorvinoDescriptor, ActionLogFieldValues startAction, TriggerLogFieldValues trigger)
        {
            this.structuredLogging = structuredLogging;
            this.lorvinoDescriptor = lorvinoDescriptor;
            this.startAction = startAction;
            this.trigger = trigger;
        }

        public void SetCurrentStep(SyncStep step)
        {
            this.currentStep = step;
        }

        public void LogStarted()
        {
            Create(this.startAction).Log();
        }

        public void LogFlvConversionFailed()
        {
            // Written at error level, with the Error action and the step reached.
            Create(ActionLogFieldValues.Error).WithField("step", this.currentStep).LogError();
        }

        public void LogFinished(SyncResult result)
        {
            // The status flag is true only for Succeeded, so Cancelled counts as unsuccessful too.
            Create(ActionLogFieldValues.Completed)
                .WithField("step", this.currentStep)
                .WithField("result", result)
                .LogWithStatus(result == SyncResult.Succeeded);
        }

        private IStructuredLogEntry Create(ActionLogFieldValues action)
        {
            return this.structuredLogging.Create(action, ObjectLogFieldValues.Lorvino, this.trigger).WithLorvinoIds(this.lorvinoDescriptor);
        }
    }
}
