/*
 * Offers one-key lookups over the store and answers null for a missing or invalid key without
 * asking the store.
 */
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Looks the descriptors up in the store.
    /// </summary>
    public class LorvinoDescriptorFilter : ILorvinoDescriptorFilter
    {
        private readonly ILorvinoStore lorvinoStore;

        public LorvinoDescriptorFilter(ILorvinoStore lorvinoStore)
        {
            this.lorvinoStore = lorvinoStore;
        }

        public LorvinoDescriptor GetLorvinoDescriptorByLid(Lid lid)
        {
            // Passing null as the other key makes the store match on this key alone.
            return lid == null ? null : this.lorvinoStore.GetByLidOrOid(lid, null);
        }

        public LorvinoDescriptor GetLorvinoDescriptorByOid(Oid oid)
        {
            return oid.IsValid() ? this.lorvinoStore.GetByLidOrOid(null, oid) : null;
        }
    }
}
