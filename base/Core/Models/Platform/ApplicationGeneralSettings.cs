namespace JalleRio.Windows.Core.Models.Platform
{
    /// <summary>
    /// The program's general settings (Settings/general.json).
    /// </summary>
    public class ApplicationGeneralSettings
    {
        /// <summary>
        /// How often the state of the presentations being presented is checked, in milliseconds.
        /// </summary>
        public int PresentationCheckIntervalMs { get; set; } = 30000;
    }
}
