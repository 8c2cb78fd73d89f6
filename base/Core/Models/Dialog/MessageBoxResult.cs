namespace JalleRio.Windows.Core.Models.Dialog
{
    /// <summary>
    /// How a message box was closed: with its default button, or otherwise (cancel button, closing the box).
    /// </summary>
    public sealed class MessageBoxResult
    {
        public static readonly MessageBoxResult DefaultSelected = new MessageBoxResult(true);

        public static readonly MessageBoxResult DefaultNotSelected = new MessageBoxResult(false);

        private MessageBoxResult(bool isDefaultSelected)
        {
            this.IsDefaultSelected = isDefaultSelected;
        }

        public bool IsDefaultSelected { get; }

        public override string ToString()
        {
            return this.IsDefaultSelected ? "DefaultSelected" : "DefaultNotSelected";
        }
    }
}
