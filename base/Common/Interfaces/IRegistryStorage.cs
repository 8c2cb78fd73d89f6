using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// The program's values in the user's registry key.
    /// </summary>
    [InheritedExport]
    public interface IRegistryStorage
    {
        /// <summary>
        /// The value of the name; null when it is not set.
        /// </summary>
        string GetValue(string name);

        void SetValue(string name, string value);
    }
}
