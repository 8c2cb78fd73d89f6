using JalleRio.Windows.Core.Models.Enums;

namespace JalleRio.Windows.Core.Models.Platform
{
    /// <summary>
    /// The step of the running update session and the percentage of its download.
    /// </summary>
    public class ApplicationUpdateProgress
    {
        public ApplicationUpdateProgress(ApplicationUpdateEventType eventType, double progress)
        {
            this.EventType = eventType;
            this.Progress = progress;
        }

        public ApplicationUpdateEventType EventType { get; }

        public double Progress { get; }

        public bool IsInProgress => this.EventType == ApplicationUpdateEventType.CheckingForUpdate || this.EventType == ApplicationUpdateEventType.DownloadingUpdate;
    }
}
