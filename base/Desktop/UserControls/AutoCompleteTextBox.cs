using System.Windows.Controls;

namespace JalleRio.Windows.Desktop.UserControls
{
    /// <summary>
    /// The box an e-mail address to invite is typed in.
    /// </summary>
    public class AutoCompleteTextBox : TextBox
    {
    }
}
