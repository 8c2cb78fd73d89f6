/*
 * This exposes the base locator's folder layout unchanged under the installed-resources interface,
 * as one shared MEF part.
 */
using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Desktop.Utils.Resources;

namespace Lorvino.Desktop.Utils.Resources
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class InstalledResourceLocator : ResourceLocatorBase, IInstalledResourceLocator
    {
        public InstalledResourceLocator(IUserStoragePathProvider userStoragePathProvider)
            : base(userStoragePathProvider) { }
    }
}
