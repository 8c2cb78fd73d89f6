/*
 * Combines many specialized request handlers into a single browser resource handler for the
 * editor. OrderedResourceHandlers builds a new array in a fixed order on every access; the base
 * class uses it, and so do SetLorvinoDescriptor, SetEditorViewModel and IsFilteringRequest, which
 * pass shared state to each handler or query each one. File-dialog requests from any handler that
 * emits them are merged into one stream when the handler is built. Clone makes a new wrapper
 * around the same handler instances, so state set through one copy is visible through the others.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Caliburn.Micro;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using Lorvino.Desktop.ViewModels.Interfaces;
using Xilium.CefGlue;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
	public class FlashResourceHandler : BaseCefResourceHandler, IFlashResourceHandler
	{
		private readonly IFlashLorvinoLoader lorvinoLoader;
		private readonly IFlashLegacyLogHandler legacyLogHandler;
		private readonly IFontResourceLoader fontResourceLoader;
		private readonly IFlashStaticResourceLoader staticResourceLoader;
		private readonly IFlashTokenGenerator tokenGenerator;
		private readonly IFlashLorvinoSaver lorvinoSaver;
		private readonly ILorvinoMediaLoader mediaLoader;
		private readonly IFlashPersonalLibraryHandler personalLibraryHandler;
		private readonly IFlashCrossDomainXmlLoader crossDomainXmlLoader;
		private readonly IGeneratedResourceLoader generatedResourceLoader;
		private readonly IFlashStylesHandler stylesHandler;
		private readonly IFlashMediaInserter mediaInserter;
		private readonly IFlashClipboardProcessor flashClipboardProcessor;
		private readonly IFlashFullScreenHandler fullScreenHandler;
		private readonly IFlashUserSettingsHandler userSettingsHandler;
		private readonly IFlashImageSearcher imageSearcher;
		private readonly IFlashAviaryResourceLoader aviaryResourceLoader;
		private readonly IFlashInteropServiceHandler interopServiceHandler;
		private readonly IFlashMeetingServiceHandler meetingServiceHandler;
		private readonly IFlashCoeditLorvinoHandler flashCoeditLorvinoHandler;

		private readonly IObservable<FileDialogInformation> fileDialogRequested;
		/// <summary>
		/// This stream never emits, so subscribers get no keyboard-handling changes from this
		/// handler.
		/// </summary>
		public IObservable<KeyboardHandlingType> KeyboardHandlingChangeRequested { get; } =
			Observable.Empty<KeyboardHandlingType>();

		public FlashResourceHandler(
			IFlashLorvinoLoader lorvinoLoader,
			IFlashLegacyLogHandler legacyLogHandler,
			IFontResourceLoader fontResourceLoader,
			IFlashStaticResourceLoader staticResourceLoader,
			IFlashTokenGenerator tokenGenerator,
			IFlashLorvinoSaver lorvinoSaver,
			ILorvinoMediaLoader mediaLoader,
			IFlashPersonalLibraryHandler personalLibraryHandler,
			IFlashCrossDomainXmlLoader crossDomainXmlLoader,
			IGeneratedResourceLoader generatedResourceLoader,
			IFlashStylesHandler stylesHandler,
			IFlashMediaInserter mediaInserter,
			IFlashFullScreenHandler fullScreenHandler,
			IFlashUserSettingsHandler userSettingsHandler,
			IFlashClipboardProcessor flashClipboardProcessor,
			IFlashImageSearcher imageSearcher,
			IFlashAviaryResourceLoader aviaryResourceLoader,
			IFlashInteropServiceHandler interopServiceHandler,
			IFlashMeetingServiceHandler meetingServiceHandler,
			IFlashCoeditLorvinoHandler flashCoeditLorvinoHandler)
		{
			this.lorvinoLoader = lorvinoLoader;
			this.legacyLogHandler = legacyLogHandler;
			this.fontResourceLoader = fontResourceLoader;
			this.staticResourceLoader = staticResourceLoader;
			this.tokenGenerator = tokenGenerator;
			this.lorvinoSaver = lorvinoSaver;
			this.mediaLoader = mediaLoader;
			this.personalLibraryHandler = personalLibraryHandler;
			this.crossDomainXmlLoader = crossDomainXmlLoader;
			this.generatedResourceLoader = generatedResourceLoader;
			this.stylesHandler = stylesHandler;
			this.mediaInserter = mediaInserter;
			this.flashClipboardProcessor = flashClipboardProcessor;
			this.fullScreenHandler = fullScreenHandler;
			this.userSettingsHandler = userSettingsHandler;
			this.imageSearcher = imageSearcher;
			this.aviaryResourceLoader = aviaryResourceLoader;
			this.interopServiceHandler = interopServiceHandler;
			this.meetingServiceHandler = meetingServiceHandler;
			this.flashCoeditLorvinoHandler = flashCoeditLorvinoHandler;
			// This must stay after the field assignments: OrderedResourceHandlers reads the
			// fields, and OfType drops null entries, so an earlier merge would quietly end up
			// empty. Only handlers that are also file-dialog observables take part.
			this.fileDialogRequested = Observable.Merge(
				OrderedResourceHandlers
					.OfType<IObservable<FileDialogInformation>>());
		}


		public IObservable<FileDialogInformation> FileDialogRequested => this.fileDialogRequested;

		public string ProcessId
		{
			// Write-only; the value is kept only by the legacy log handler, which Clone shares, so
			// clones need no copy.
			set { this.legacyLogHandler.ProcessId = value; }
		}

		/// <summary>
		/// A new array is built on each access, in the order listed here.
		/// </summary>
		protected override IResourceHandler[] OrderedResourceHandlers => new IResourceHandler[]
		{
			this.fullScreenHandler,
			this.legacyLogHandler,
			this.fontResourceLoader,
			this.tokenGenerator,
			this.crossDomainXmlLoader,
			this.aviaryResourceLoader,
			this.staticResourceLoader,
			this.lorvinoSaver,
			this.lorvinoLoader,
			this.userSettingsHandler,
			this.personalLibraryHandler,
			this.imageSearcher,
			this.stylesHandler,
			this.flashClipboardProcessor,
			this.generatedResourceLoader,
			this.mediaInserter,
			this.mediaLoader,
			this.interopServiceHandler,
			this.meetingServiceHandler,
			this.flashCoeditLorvinoHandler
		};

		public override void Dispose()
		{
			// Clone shares the handler instances, so clearing the descriptor and view model here
			// also clears them for any clone still using those handlers.
			SetLorvinoDescriptor(null);
			SetEditorViewModel(null);
			base.Dispose();
		}

		public void SetOpeningMode(LorvinoOpeningMode openingMode)
		{
			lorvinoLoader.SetOpeningMode(openingMode);
		}

		public void SetLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor)
		{
			foreach (var resourceHandler in OrderedResourceHandlers)
			{
				resourceHandler.SetLorvinoDescriptor(lorvinoDescriptor);
			}
		}

		public void SetEditorViewModel(ICoreEditorViewModel editorViewModel)
		{
			// Only handlers typed for the editor view model receive it; Apply from Caliburn.Micro
			// runs the setter on each.
			OrderedResourceHandlers.OfType<IResourceHandler<ICoreEditorViewModel>>()
				.Apply(resourceHandler => resourceHandler.SetLorvinoViewModel(editorViewModel));
		}

		public bool IsFilteringRequest(CefRequest request)
		{
			var url = request.Url;

			// Returns false, meaning the request is not filtered, when any handler accepts the URL
			// for online use, when it points at one of the listed video hosts, or when it is a
			// blob URL. A URL that contains "youtube" but ends in "youtube.js" is not let through
			// by this rule, so it stays filtered unless a handler accepts it.
			if (OrderedResourceHandlers.Any(x => x.IsUrlValidForOnlineOperation(url)) ||
			    ((url.Contains("youtube") && !url.EndsWith("youtube.js")) ||
			     url.Contains(".googlevideo.com") ||
			     url.Contains("vimeo.com") ||
			     url.Contains(".vimeocdn.com") ||
			     url.Contains("pdlvimeocdn-a.akamaihd.net") ||
			     url.StartsWith("blob")))
			{
				return false;
			}

			return true;
		}

		public CefResourceHandler Clone()
		{
			// The new instance wraps the same handler objects rather than copies and keeps the
			// same DisposeEvent, so the file-dialog stream is merged again from those same
			// handlers.
			return new FlashResourceHandler(
				lorvinoLoader,
				legacyLogHandler,
				fontResourceLoader,
				staticResourceLoader,
				tokenGenerator,
				lorvinoSaver,
				mediaLoader,
				personalLibraryHandler,
				crossDomainXmlLoader,
				generatedResourceLoader,
				stylesHandler,
				mediaInserter,
				fullScreenHandler,
				userSettingsHandler,
				flashClipboardProcessor,
				imageSearcher,
				aviaryResourceLoader,
				interopServiceHandler,
				meetingServiceHandler,
				flashCoeditLorvinoHandler)
			{
				DisposeEvent = DisposeEvent
			};
		}

		/// <summary>
		/// These explicit interface members expose the base class's processing flag and dispose
		/// signal.
		/// </summary>
		bool ICefResourceHandler.IsProcessing => IsProcessing;

		void ICefResourceHandler.SignalDisposeRequested()
		{
			SignalDisposeRequested();
		}
	}
}
