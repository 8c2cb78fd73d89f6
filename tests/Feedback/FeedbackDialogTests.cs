/*
 * Tests that the feedback dialog hands messages to a feedback service backed by a temporary
 * folder. A blank message still marks the dialog as sent but writes no feedback file. A real
 * message is stored in that file as one entry of a JSON list of strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Linq;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Core.Utils.Localization;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.ViewModels.Dialogs;
using Newtonsoft.Json;
using OnlineService;
using Xunit;

namespace Lorvino.Desktop.Tests.Feedback
{
    public class FeedbackDialogTests
    {
        [Fact]
        public void Send_HandsTheMessageToTheOnlineServiceButNotABlankOne()
        {
            string root = Path.Combine(Path.GetTempPath(), "lorvino-feedback-" + Guid.NewGuid().ToString("N"));
            var connection = StoreFake.Of<IConnectionHealthChecker>(fake => fake
                .Returns("get_IsOnline", true)
                .Returns("get_StatusChanged", Observable.Never<bool>()));
            try
            {
                using (var dialog = new FeedbackDialogViewModel(new LocalizableViewModelHelper(), OnlineServiceAt.Folder<DesktopFeedbackService>(root), connection))
                {
                    Assert.True(dialog.IsOnline);

                    // A message of only spaces counts as blank.
                    dialog.Send("   ");
                    Assert.True(dialog.IsFeedbackSent);
                    Assert.False(File.Exists(Path.Combine(root, DesktopFeedbackService.FeedbackFileName)));

                    dialog.Send("The export to pez keeps my fonts.");
                }

                // The file is read after the dialog is disposed, and it must hold only the
                // non-blank message.
                var messages = JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(Path.Combine(root, DesktopFeedbackService.FeedbackFileName)));
                Assert.Equal(new[] { "The export to pez keeps my fonts." }, messages);
            }
            finally
            {
                // The folder exists only if something was written to it, hence the check before
                // deleting.
                if (Directory.Exists(root))
                {
                    Directory.Delete(root, true);
                }
            }
        }
    }
}
