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
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (width <= 0 || double.IsNaN(width) || double.IsInfinity(width))
            {
                throw new ArgumentOutOfRangeException(nameof(width), width, "The width must be a positive number.");
            }

            if (height <= 0 || double.IsNaN(height) || double.IsInfinity(height))
            {
                throw new ArgumentOutOfRangeException(nameof(height), height, "The height must be a positive number.");
            }

            this.Source = source;
            this.Width = width;
            this.Height = height;
        }

        public Uri Source { get; }

        public double Width { get; }

        public double Height { get; }
    }
}
