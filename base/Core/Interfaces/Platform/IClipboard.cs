using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// The system clipboard's text.
    /// </summary>
    [InheritedExport]
    public interface IClipboard
    {
        /// <summary>
        /// Null when the clipboard holds no text.
        /// </summary>
        string GetText();

        void SetText(string text);
    }
}
