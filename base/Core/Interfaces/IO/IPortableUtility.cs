using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.IO
{
    /// <summary>
    /// Helpers of the portable players; taken by the portable file creator for the products.
    /// </summary>
    [InheritedExport]
    public interface IPortableUtility
    {
    }
}
