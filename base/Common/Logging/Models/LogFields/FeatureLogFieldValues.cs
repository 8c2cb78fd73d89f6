namespace JalleRio.Windows.Common.Logging.Models.LogFields
{
    /// <summary>
    /// Values of the feature field of a structured log entry.
    /// </summary>
    public enum FeatureLogFieldValues
    {
        DataMigration,
        Share,
        Sharing
    }
}
