namespace JalleRio.Windows.Common.Interfaces.Media
{
    /// <summary>
    /// A file on this machine to upload as media.
    /// </summary>
    public class MediaUploadFile
    {
        public string Name { get; set; }

        public string Path { get; set; }

        public long Size { get; set; }

        public bool IsLogo { get; set; }
    }
}
