namespace JalleRio.Windows.Common.Models.Pdom
{
    /// <summary>
    /// A YouTube video the content shows, with the address of its preview image.
    /// </summary>
    public class YouTubeVideoMediaAsset : MediaAsset
    {
        public string OnlineThumbnailUrl { get; set; }
    }
}
