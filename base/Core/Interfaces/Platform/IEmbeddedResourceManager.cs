using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Reads resources embedded in the application assembly, named like "Assets.Editor.flash.defaultLorvino.xml".
    /// </summary>
    [InheritedExport]
    public interface IEmbeddedResourceManager
    {
        string ReadResourceFile(string resourceName);

        byte[] ReadBinaryResourceFile(string resourceName);
    }
}
