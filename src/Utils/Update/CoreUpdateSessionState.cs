/*
 * Update session state that also holds the appcast, and takes the session's update version from
 * it. The version is null until AppCast is set.
 */
using System;
using System.Threading;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Desktop.Utils.Update;
using Lorvino.Desktop.Models.Update;

namespace Lorvino.Desktop.Utils.Update
{
    public class CoreUpdateSessionState : UpdateSessionState
    {
        public CoreUpdateSessionState(string sessionId, UpdateStartedFrom? startedFrom, CancellationToken cancellationToken) : base(sessionId, startedFrom, cancellationToken)
        {
        }

        public AppCast AppCast { get; set; }

        public override Version UpdateVersion => this.AppCast?.UpdateVersion;
    }
}
