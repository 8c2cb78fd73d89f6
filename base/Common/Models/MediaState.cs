namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// Whether a media file is still the one the user inserted or the server's converted form of it.
    /// </summary>
    public enum MediaState
    {
        Original,
        Converted
    }
}
