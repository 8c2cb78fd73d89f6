namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// The running application as the view models see it.
    /// </summary>
    public interface ICoreApplication
    {
        /// <summary>
        /// Presentation files named on the command line, until they are taken for import.
        /// </summary>
        string[] PezFilePaths { get; set; }
    }
}
