namespace JalleRio.Windows.Common.Logging.Models.LogFields
{
    /// <summary>
    /// Values of the status field of a structured log entry.
    /// </summary>
    public enum StatusLogFieldValues
    {
        Success,
        Fail,
        Cancel,
        Cancelled,
        OutFacebook,
        attempt,
        cancel
    }
}
