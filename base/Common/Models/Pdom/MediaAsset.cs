namespace JalleRio.Windows.Common.Models.Pdom
{
    /// <summary>
    /// A media file the content shows.
    /// </summary>
    public class MediaAsset
    {
        public string Url { get; set; }
    }
}
