namespace JalleRio.Windows.Core.Models.Font
{
    /// <summary>
    /// The outcome of a font download: succeeded when no requested font is missing afterwards.
    /// </summary>
    public class FontUpdateResult
    {
        public FontUpdateResult(bool isSucceeded)
        {
            this.IsSucceeded = isSucceeded;
        }

        public bool IsSucceeded { get; }
    }
}
