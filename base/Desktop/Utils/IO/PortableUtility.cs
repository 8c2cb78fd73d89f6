using JalleRio.Windows.Core.Interfaces.IO;

namespace JalleRio.Windows.Desktop.Utils.IO
{
    /// <summary>
    /// The portable file creator takes it; nothing calls it.
    /// </summary>
    public class PortableUtility : IPortableUtility
    {
    }
}
