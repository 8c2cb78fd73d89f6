using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces.Media
{
    /// <summary>
    /// Helps with media uploads from the editor.
    /// </summary>
    [InheritedExport]
    public interface IMediaUploadUtility
    {
    }
}
