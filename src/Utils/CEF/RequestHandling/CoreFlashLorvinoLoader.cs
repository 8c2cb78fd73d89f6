using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
    /// <summary>
    /// The framework's lorvino loader under the program's IFlashLorvinoLoader, which the framework cannot see.
    /// </summary>
    public class CoreFlashLorvinoLoader : FlashLorvinoLoader, IFlashLorvinoLoader
    {
        public CoreFlashLorvinoLoader(ICefRequestResponseFactory cefRequestResponseFactory, ILorvinoStore lorvinoStore)
            : base(cefRequestResponseFactory, lorvinoStore)
        {
        }
    }
}
