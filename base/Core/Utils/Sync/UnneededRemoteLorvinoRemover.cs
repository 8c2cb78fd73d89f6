using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces.Sync;

namespace JalleRio.Windows.Core.Utils.Sync
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class UnneededRemoteLorvinoRemover : IUnneededRemoteLorvinoRemover
    {
        private readonly ConcurrentDictionary<Oid, bool> unneededOids = new ConcurrentDictionary<Oid, bool>();
        private readonly ILorvinoService lorvinoService;

        public UnneededRemoteLorvinoRemover(ILorvinoService lorvinoService)
        {
            this.lorvinoService = lorvinoService;
        }

        public void Add(Oid oid)
        {
            this.unneededOids[oid] = true;
        }

        public async Task RemoveAllAsync()
        {
            foreach (Oid oid in this.unneededOids.Keys)
            {
                if (await this.lorvinoService.DeleteRemoteLorvinoAsync(oid))
                {
                    this.unneededOids.TryRemove(oid, out _);
                }
            }
        }
    }
}
