namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// A presentation of the online account as a folder listing gives it.
    /// </summary>
    public class RemoteLorvinoInFolder
    {
        /// <summary>
        /// The schema of the presentation's content; each product handles its own.
        /// </summary>
        public string Schema { get; set; }
    }
}
