namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// A font the online service offers and the URL of its file.
    /// </summary>
    public class FontInformation
    {
        public string FileName { get; set; }

        public string Url { get; set; }
    }
}
