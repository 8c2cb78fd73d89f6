namespace JalleRio.Windows.Common.Logging.Models.LogFields
{
    /// <summary>
    /// Values of a check box state field of a structured log entry.
    /// </summary>
    public enum CheckedLogFieldValues
    {
        Checked,
        Unchecked
    }
}
