/*
 * Wires the editor's combined Flash resource handler into the browser's request-handler base and
 * gives it a process id made by the key generator, which the resource handler passes on to its
 * legacy log handler; editor view models are passed straight through to it.
 */
using System.Reactive.Linq;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using Lorvino.Desktop.ViewModels.Interfaces;
using Xilium.CefGlue;


namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
	public class FlashRequestHandler : BaseCefRequestHandler, IEditorCefRequestHandler<ICoreEditorViewModel>
	{
		private readonly IFlashResourceHandler flashResourceHandler;

		public FlashRequestHandler(
			IFlashResourceHandler flashResourceHandler,
			IKeyGenerator keyGenerator)
			: base(flashResourceHandler)
		{
			this.flashResourceHandler = flashResourceHandler;
			flashResourceHandler.ProcessId = keyGenerator.GenerateRandomKey(8);
		}

		public void SetEditorViewModel(ICoreEditorViewModel editorViewModel)
		{
			flashResourceHandler.SetEditorViewModel(editorViewModel);
		}

	}
}
