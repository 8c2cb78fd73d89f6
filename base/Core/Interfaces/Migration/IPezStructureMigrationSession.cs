using System.Threading.Tasks;

namespace JalleRio.Windows.Core.Interfaces.Migration
{
    /// <summary>
    /// Imports one presentation converted from an older version into the store.
    /// </summary>
    public interface IPezStructureMigrationSession
    {
        Task Import(string title);
    }
}
