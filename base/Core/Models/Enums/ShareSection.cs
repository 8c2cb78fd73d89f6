namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// The part of the share dialog that opens first.
    /// </summary>
    public enum ShareSection
    {
        Invite,
        Link,
        Collaborators,
        Privacy,
        Share,
        ShareMore,
        GetLink,
        CollaborateByEmail
    }
}
