/*
 * Turns a resource name into a response: the bytes come either from the program's embedded assets
 * or from a file below the program's folder, and the MIME type comes from the name's extension. An
 * empty name or unreadable content gives null, which BaseCefResourceHandler answers as not found.
 */
using System;
using System.IO;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// Reads mapped resources: assets embedded in the program under "Assets.Editor.", and lazy
    /// resources from files under the program's folder.
    /// </summary>
    public class CefRequestResponseFactory : ICefRequestResponseFactory
    {
        private const string AssetResourcePrefix = "Assets.Editor.";

        private readonly IEmbeddedResourceManager embeddedResourceManager;
        private readonly IFileManager fileManager;

        public CefRequestResponseFactory(IEmbeddedResourceManager embeddedResourceManager, IFileManager fileManager)
        {
            this.embeddedResourceManager = embeddedResourceManager;
            this.fileManager = fileManager;
        }

        public CefRequestResponse CreateResourceResponse(string resourceName, ResourceType resourceType)
        {
            if (string.IsNullOrEmpty(resourceName))
            {
                return null;
            }

            // Only ResourceType.Asset reads an embedded resource, and its name is the prefix
            // joined to the given name, e.g. "Assets.Editor." and "index.html" give
            // "Assets.Editor.index.html". Every other value reads from disk.
            byte[] content = resourceType == ResourceType.Asset
                ? this.embeddedResourceManager.ReadBinaryResourceFile(AssetResourcePrefix + resourceName)
                : this.ReadLazyResource(resourceName);

            // The MIME type is null for an unknown extension. GetResponseHeaders then falls back
            // to the type of the request URL's extension, and after that to "text/html".
            return content == null
                ? null
                : new CefRequestResponse(content, new CefRequestResponseDetails { MimeType = BaseCefResourceHandler.FindMimeType(resourceName) });
        }

        /// <summary>
        /// The names use backslashes, e.g. "flash\resources\layouts\a.png"; a name leading out of the
        /// program's folder is not read.
        /// </summary>
        private byte[] ReadLazyResource(string resourceName)
        {
            // The base folder is made absolute and normalized so the prefix check below compares
            // it with a path normalized the same way.
            string baseFolder = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            // Both kinds of slash become the platform separator, so Combine and GetFullPath see
            // the name's ".." segments.
            string relativePath = resourceName.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            // GetFullPath resolves "..": for example, "..\secret.txt" resolves to a file in the
            // parent of the program's folder, which fails the check below and returns null.
            string path = Path.GetFullPath(Path.Combine(baseFolder, relativePath));
            // Case is ignored so that a path whose casing differs from the base folder's is still
            // accepted.
            if (!path.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            return this.fileManager.ReadAllBytes(path);
        }
    }
}
