/*
 * Reads and writes plain text on the WPF clipboard.
 */
using System.Windows;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// The clipboard of Windows.
    /// </summary>
    public class SystemClipboard : IClipboard
    {
        public string GetText()
        {
            // Returns null rather than an empty string when the clipboard holds no text.
            return Clipboard.ContainsText() ? Clipboard.GetText() : null;
        }

        public void SetText(string text)
        {
            Clipboard.SetText(text);
        }
    }
}
