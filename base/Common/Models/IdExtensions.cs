namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// Validity checks for the id types; each accepts null, which is never valid.
    /// </summary>
    public static class IdExtensions
    {
        public static bool IsValid(this Lid lid)
        {
            return !ReferenceEquals(lid, null) && !string.IsNullOrWhiteSpace(lid.Value);
        }

        public static bool IsValid(this Oid oid)
        {
            return !ReferenceEquals(oid, null) && !string.IsNullOrWhiteSpace(oid.Value);
        }

        public static bool IsValid(this UserId userId)
        {
            return !ReferenceEquals(userId, null) && !string.IsNullOrWhiteSpace(userId.Value);
        }
    }
}
