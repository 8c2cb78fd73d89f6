namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// The page of a remote presentation that a viewer follows: its address, its HTML and its
    /// title.
    /// </summary>
    public class FollowHtml
    {
        public string Url { get; set; }

        public string Content { get; set; }

        public string Title { get; set; }
    }
}
