using System;

namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// The picture a message box shows beside its text, with the size it is shown at.
    /// </summary>
    public sealed class MessageBoxImage
    {
        public MessageBoxImage(Uri source, double width, double height)
        {
            this.Source = source;
            this.Width = width;
            this.Height = height;
        }

        public Uri Source { get; }

        public double Width { get; }

        public double Height { get; }
    }
}
