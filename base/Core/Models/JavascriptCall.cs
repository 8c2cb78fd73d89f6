namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// A script for the editor's page to run.
    /// </summary>
    public class JavascriptCall
    {
        public string Code { get; set; }
    }
}
