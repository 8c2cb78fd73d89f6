// Stand-in for the online service's feedback call (IDesktopFeedbackService): each message is kept in a file in its folder.
using System.Collections.Generic;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;

namespace OnlineService
{
    /// <summary>
    /// Adds each message it receives to the list in feedback.json in the stand-in's folder.
    /// </summary>
    public class DesktopFeedbackService : IDesktopFeedbackService
    {
        public const string FeedbackFileName = "feedback.json";

        private static readonly object FeedbackLock = new object();

        private readonly string root;

        public DesktopFeedbackService()
        {
            this.root = OnlineServiceFolder.Root;
        }

        public Task SendFeedbackAsync(string feedbackMessage)
        {
            lock (FeedbackLock)
            {
                var messages = OnlineServiceFolder.Read<List<string>>(this.root, FeedbackFileName);
                messages.Add(feedbackMessage);
                OnlineServiceFolder.Write(this.root, FeedbackFileName, messages);
            }

            return Task.CompletedTask;
        }
    }
}
