using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// Sends the user's feedback about the desktop program to the online service.
    /// </summary>
    [InheritedExport]
    public interface IDesktopFeedbackService
    {
        Task SendFeedbackAsync(string feedbackMessage);
    }
}
