/*
 * Reports "Lorvino.Desktop" as the base namespace to consumers of IBaseNamespaceProvider.
 */
using JalleRio.Windows.Desktop.Interfaces;

namespace Lorvino.Desktop.Utils
{
    public class DesktopBaseNamespaceProvider : IBaseNamespaceProvider
    {
        public string BaseNamespace => "Lorvino.Desktop";
    }
}
