using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Finds the descriptors of the presentations in the store.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoDescriptorFilter
    {
        /// <summary>
        /// Null when no presentation has the Lid.
        /// </summary>
        LorvinoDescriptor GetLorvinoDescriptorByLid(Lid lid);

        /// <summary>
        /// Null when no presentation has the Oid.
        /// </summary>
        LorvinoDescriptor GetLorvinoDescriptorByOid(Oid oid);
    }
}
