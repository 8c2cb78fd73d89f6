using System.Windows;
using System.Windows.Controls;

namespace JalleRio.Windows.Desktop.UserControls
{
    /// <summary>
    /// A one-line text block that ends a text too long for it with an ellipsis and shows the whole text as its tool tip.
    /// </summary>
    public class TextBlockWithFormattedTrimmedText : TextBlock
    {
        static TextBlockWithFormattedTrimmedText()
        {
            TextProperty.OverrideMetadata(typeof(TextBlockWithFormattedTrimmedText),
                new FrameworkPropertyMetadata(string.Empty, (d, e) => ((TextBlockWithFormattedTrimmedText)d).ToolTip = e.NewValue));
        }

        public TextBlockWithFormattedTrimmedText()
        {
            TextWrapping = TextWrapping.NoWrap;
            TextTrimming = TextTrimming.CharacterEllipsis;
        }
    }
}
