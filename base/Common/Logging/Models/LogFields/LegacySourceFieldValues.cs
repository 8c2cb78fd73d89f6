namespace JalleRio.Windows.Common.Logging.Models.LogFields
{
    /// <summary>
    /// Where a legacy log entry coming from the embedded editor was produced.
    /// </summary>
    public enum LegacySourceFieldValues
    {
        FlashPlayer
    }
}
