using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// Whether a link follows a live presentation, and the Oid of that presentation.
    /// </summary>
    public class FollowUrlValidationResult
    {
        public FollowUrlValidationResult(Oid oid)
        {
            Oid = oid;
        }

        public bool IsValid => Oid != null;

        public Oid Oid { get; }
    }
}
