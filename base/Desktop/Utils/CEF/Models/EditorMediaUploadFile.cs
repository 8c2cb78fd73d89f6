namespace JalleRio.Windows.Desktop.Utils.CEF.Models
{
    /// <summary>
    /// A media file the editor page is uploading.
    /// </summary>
    public class EditorMediaUploadFile
    {
    }
}
