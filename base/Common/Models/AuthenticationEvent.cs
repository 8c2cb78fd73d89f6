namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// How a sign-in ended.
    /// </summary>
    public enum AuthenticationEvent
    {
        LoggedIn,
        Error
    }
}
