/*
 * Sets the application's registry sub-path to "Core" beneath the base storage's root.
 */
using JalleRio.Windows.Desktop;

namespace Lorvino.Desktop.Utils
{
    public class CoreRegistryStorage : RegistryStorage
    {
        public override string AppNameRegistryKeySubPath
        {
            get { return "Core"; }
        }
    }
}
