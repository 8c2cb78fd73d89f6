namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// What a license lets the user do.
    /// </summary>
    public class Features
    {
        /// <summary>
        /// Whether the user may create new presentations.
        /// </summary>
        public bool IsCoreCreate { get; set; }
    }
}
