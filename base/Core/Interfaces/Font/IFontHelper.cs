using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Font
{
    /// <summary>
    /// Finds the local copy of a font: the downloaded one first, then the installed one.
    /// </summary>
    [InheritedExport]
    public interface IFontHelper
    {
        /// <summary>
        /// Null when the font is not on this machine.
        /// </summary>
        string GetFontFilePath(string fontFileName);

        /// <summary>
        /// Null when the editor's font is not on this machine.
        /// </summary>
        string GetFlashUiFontFilePath(string fontFileName);
    }
}
