/*
 * These paths place resources under a Resources folder in the user storage's Lorvino root. The
 * Styles and ui-fonts folders are built from GetBaseResourcesFolderPath, so changing that one
 * method moves all three locations.
 */
using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Desktop.Utils.Resources;

namespace Lorvino.Desktop.Utils.Resources
{
    /// <summary>
    /// The Shared policy makes MEF hand the same instance to every importer in a container.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CachedResourceLocator : ResourceLocatorBase, ICachedResourceLocator
    {
        public CachedResourceLocator(IUserStoragePathProvider userStoragePathProvider)
            : base(userStoragePathProvider) { }

        protected override string GetBaseResourcesFolderPath()
        {
            return System.IO.Path.Combine(userStoragePathProvider.LorvinoStorageRoot, "Resources");
        }

        protected override string GetStylesFolderPath()
        {
            return System.IO.Path.Combine(GetBaseResourcesFolderPath(), "Flash", "Styles");
        }

        protected override string GetFlashUiFontsFolderPath()
        {
            return System.IO.Path.Combine(GetBaseResourcesFolderPath(), "Flash", "ui-fonts");
        }
    }
}
