using System;
using System.Threading;
using JalleRio.Windows.Core.Models.Enums;

namespace JalleRio.Windows.Desktop.Utils.Update
{
    /// <summary>
    /// What one update session (check, download, install) knows.
    /// </summary>
    public abstract class UpdateSessionState
    {
        protected UpdateSessionState(string sessionId, UpdateStartedFrom? startedFrom, CancellationToken cancellationToken)
        {
            this.SessionId = sessionId;
            this.StartedFrom = startedFrom;
            this.CancellationToken = cancellationToken;
        }

        public string SessionId { get; }

        public UpdateStartedFrom? StartedFrom { get; }

        public CancellationToken CancellationToken { get; }

        /// <summary>
        /// The version the session found; null until the check has found one.
        /// </summary>
        public abstract Version UpdateVersion { get; }
    }
}
