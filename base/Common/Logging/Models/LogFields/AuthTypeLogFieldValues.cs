namespace JalleRio.Windows.Common.Logging.Models.LogFields
{
    /// <summary>
    /// Values of the authentication type field of login log entries.
    /// </summary>
    public enum AuthTypeLogFieldValues
    {
        Connect,
        Facebook,
        Email
    }
}
