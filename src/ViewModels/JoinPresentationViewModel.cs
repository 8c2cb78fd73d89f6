/*
 * Drives the page where the user pastes or types a link to follow a remote presentation. Each
 * change of RemotePresentationLink re-runs validation, which sets IsLorvinoUrl,
 * IsRemotePresentationLinkValid and ErrorType for binding. To join, a document already known
 * locally, matched by the id parsed from the link, goes straight to the opener. Otherwise the
 * follow page is downloaded, its title is extracted, a script read from an embedded resource is
 * injected, the follow view is opened and the open is logged.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using Lorvino.Desktop.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.ViewModels;
using Lorvino.Desktop.ViewModels.Interfaces;
using Lorvino.Desktop.Models;
using JalleRio.Windows.Core.Models.Lorvino;

namespace Lorvino.Desktop.ViewModels
{
    public class JoinPresentationViewModel : ConductorItemBase, IJoinPresentationViewModel
    {
        private readonly IUrlValidator urlValidator;
        private readonly ICoreViewManager viewManager;
        private readonly IMeetingService meetingService;
        private readonly IClipboard clipboard;
        private readonly IEmbeddedResourceManager embeddedResourceManager;
        private readonly IStructuredLogging structuredLogging;
        private readonly ILorvinoDescriptorFilter lorvinoDescriptorFilter;
        private readonly ILorvinoOpener lorvinoOpener;

        #region Fields

        private string remotePresentationLink;
        private bool isLorvinoUrl;
        private bool isRemotePresentationLinkValid;
        private JoinPresentationErrorType errorType;
        private bool isInitializingSession;
        private bool isDisplayingAdditionalLinks;
        
        #endregion

        public JoinPresentationViewModel(IUrlValidator urlValidator, ICoreViewManager viewManager,
            IMeetingService meetingService, IClipboard clipboard, IEmbeddedResourceManager embeddedResourceManager, IStructuredLogging structuredLogging,
            ILorvinoDescriptorFilter lorvinoDescriptorFilter, ILorvinoOpener lorvinoOpener)
        {
            this.urlValidator = urlValidator;
            this.viewManager = viewManager;
            this.meetingService = meetingService;
            this.clipboard = clipboard;
            this.embeddedResourceManager = embeddedResourceManager;
            this.structuredLogging = structuredLogging;
            this.lorvinoDescriptorFilter = lorvinoDescriptorFilter;
            this.lorvinoOpener = lorvinoOpener;
        }

        #region Properties

        public string RemotePresentationLink
        {
            get => this.remotePresentationLink;
            set
            {
                if (value != this.remotePresentationLink)
                {
                    this.remotePresentationLink = value;
                    NotifyOfPropertyChange();
                    // Validation runs only when the text actually changes, after the change
                    // notification, so the bound error state follows every edit.
                    ValidateLink();
                }
            }
        }

        public bool IsLorvinoUrl
        {
            get => this.isLorvinoUrl;
            set
            {
                if (value != this.isLorvinoUrl)
                {
                    this.isLorvinoUrl = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public bool IsRemotePresentationLinkValid
        {
            get => this.isRemotePresentationLinkValid;
            set
            {
                if (value != this.isRemotePresentationLinkValid)
                {
                    this.isRemotePresentationLinkValid = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public JoinPresentationErrorType ErrorType
        {
            get => this.errorType;
            set
            {
                if (value != this.errorType)
                {
                    this.errorType = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public bool IsInitializingSession
        {
            get => this.isInitializingSession;
            set
            {
                if (value != this.isInitializingSession)
                {
                    this.isInitializingSession = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public bool IsDisplayingAdditionalLinks
        {
            get => this.isDisplayingAdditionalLinks;
            set
            {
                if (value != this.isDisplayingAdditionalLinks)
                {
                    this.isDisplayingAdditionalLinks = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        #endregion

        #region Link validation

        private void ValidateLink()
        {
            // A link must first pass IsLorvinoUrl. The short-circuit && means IsFollowUrl is
            // consulted only when that holds.
            IsLorvinoUrl = this.urlValidator.IsLorvinoUrl(RemotePresentationLink);
            IsRemotePresentationLinkValid = IsLorvinoUrl &&
                                            this.urlValidator
                                                .IsFollowUrl(RemotePresentationLink)
                                                .IsValid;

            // A null or empty link clears the error instead of flagging it, so a blank field shows
            // no message. Any other text that fails either check is marked invalid.
            ErrorType = string.IsNullOrEmpty(RemotePresentationLink) || IsRemotePresentationLinkValid
                ? JoinPresentationErrorType.None
                : JoinPresentationErrorType.InvalidRemotePresentationLink;
        }

        #endregion

        #region Clipboard functions

        public void PasteLinkIfValidAndCurrentIsEmpty()
        {
            // Any non-blank user input is left untouched. Whitespace-only text counts as empty and
            // may be replaced.
            if (!String.IsNullOrWhiteSpace(RemotePresentationLink))
            {
                return;
            }

            var meetingUrlFromClipboard = this.clipboard.GetText();
            // Clipboard text is pasted only if IsFollowUrl accepts it. Assigning it through the
            // property triggers ValidateLink, which also applies the IsLorvinoUrl check.
            if (meetingUrlFromClipboard != null &&
                this.urlValidator.IsFollowUrl(meetingUrlFromClipboard).IsValid)
            {
                RemotePresentationLink = meetingUrlFromClipboard;
            }
        }

        #endregion

        #region Join

        public void ClearError()
        {
            ErrorType = JoinPresentationErrorType.None;
        }

        public async Task JoinRemotePresentationAsync()
        {
            // Clears any earlier error first, so a failure below reports only the cause from this
            // attempt.
            ClearError();
            FollowUrlValidationResult urlValidatorResult = this.urlValidator.IsFollowUrl(RemotePresentationLink);

            // There are three outcomes. An invalid link stops with an error. A valid link whose
            // Oid matches a known descriptor goes to the opener with no download. A valid link
            // with no match falls through to the download below.
            if (urlValidatorResult.IsValid)
            {
                LorvinoDescriptor foundDescriptor = this.lorvinoDescriptorFilter.GetLorvinoDescriptorByOid(urlValidatorResult.Oid);
                // The type's default value serves as the filter's not-found marker.
                if (foundDescriptor != default(LorvinoDescriptor))
                {
                    this.lorvinoOpener.JoinRemotePresentation(foundDescriptor);
                    return;
                }
            }
            else
            {
                ErrorType = JoinPresentationErrorType.InvalidRemotePresentationLink;
                return;
            }

            // The flag stays true only while the download is awaited, so the view can show that a
            // session is starting.
            IsInitializingSession = true;
            JalleRio.Windows.Common.Services.Models.FollowHtml followHtml = await this.meetingService.DownloadFollowHtml(RemotePresentationLink.ToHttps());
            IsInitializingSession = false;

            // A null result is reported as a connection failure, while a result without Content is
            // treated as a bad link.
            if (followHtml == null)
            {
                ErrorType = JoinPresentationErrorType.CannotConnect;
                return;
            }
            if (followHtml.Content == null)
            {
                ErrorType = JoinPresentationErrorType.InvalidRemotePresentationLink;
                return;
            }

            // Modify the html to call back to Lorvino.Client
            ParseAndUpdateFollowHtmlScripts(followHtml);
            
            this.viewManager.OpenFollowLorvinoView(followHtml);

            // Logging happens only on the download path, after the follow view has opened. The
            // locally matched path above returns before reaching it.
            this.structuredLogging.Create(ActionLogFieldValues.Open, ObjectLogFieldValues.Lorvino, TriggerLogFieldValues.Remote)
                .WithLorvinoIds(urlValidatorResult.Oid)
                .WithField("is_editor", "0")
                .WithField("is_share_dialog", "0")
                .Log();
        }

        /// <summary>
        /// Changes followHtml in place. It sets Title from the first title element when that
        /// element has non-empty text, and inserts the fullscreen script right after the opening
        /// tag of the first matching inline script. The method is virtual, so a subclass can change
        /// how the page is adjusted.
        /// </summary>
        public virtual void ParseAndUpdateFollowHtmlScripts(JalleRio.Windows.Common.Services.Models.FollowHtml followHtml)
        {
            // Extract title
            string titleStart = "<title>";
            // When "<title>" is missing, IndexOf returns -1 and the position becomes 6. The check
            // below rejects that value.
            var titleStartPos = followHtml.Content.IndexOf(titleStart) + titleStart.Length;
            if (titleStartPos >= titleStart.Length)
            {
                var titleEndPos = followHtml.Content.IndexOf("</title>", titleStartPos);
                // The strict comparison rejects an empty title. For example, '<title>Demo</title>'
                // at index 0 gives start 7, end 11 and the title 'Demo'.
                if (titleEndPos > titleStartPos)
                {
                    var title = followHtml.Content.Substring(titleStartPos, titleEndPos - titleStartPos);
                    followHtml.Title = title;
                }
            }

            // Insert script right after the opening tag of the first inline script
            string scriptStart = "<script type=\"text/javascript\" charset=\"utf-8\">";
            var scriptPos = followHtml.Content.IndexOf(scriptStart);
            // The tag must match exactly, attribute order and quoting included. When no such tag
            // exists, the content is left unchanged.
            if (scriptPos > -1)
            {
                string script = this.GetFollowFullscreenJsScript();
                // If the resource yields nothing, the page is shown without the injected script
                // and the join still goes ahead.
                if (script != null)
                {
                    // Inserting at scriptPos plus the tag length puts the script text at the start
                    // of that element's body, before its existing code.
                    followHtml.Content = followHtml.Content.Insert(scriptPos + scriptStart.Length, script);
                }
            }
        }

        private string GetFollowFullscreenJsScript()
        {
            string fullscreenScript = this.embeddedResourceManager.ReadResourceFile(@"Assets.Editor.flash.js.FollowFullscreen.js");

            if (fullscreenScript != null)
            {
                // The two bracketed placeholders in the script are replaced with fixed endpoint
                // addresses before injection. A null resource is returned as null.
                fullscreenScript = fullscreenScript
                    .Replace("[EnterFullScreenUrl]", "https://presenter.example/fullscreen/enter")
                    .Replace("[ExitFullScreenUrl]", "https://presenter.example/fullscreen/leave");
            }
            return fullscreenScript;
        }

        #endregion
    }
}
