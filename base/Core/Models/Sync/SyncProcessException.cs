using System;

namespace JalleRio.Windows.Core.Models.Sync
{
    /// <summary>
    /// Ends a sync command with the result it carries.
    /// </summary>
    public class SyncProcessException : Exception
    {
        public SyncProcessException(SyncResult result)
            : base("Sync ended: " + result)
        {
            Result = result;
        }

        public SyncResult Result { get; }
    }
}
