/*
 * Supplies the fixed root folder name "Lorvino" through IStorageIdentifierProvider.
 */
using JalleRio.Windows.Common.Interfaces;

namespace Lorvino.Desktop.Utils
{
    public class StorageIdentifierProvider : IStorageIdentifierProvider
    {
        public string RootFolderName
        {
            get
            {
                return "Lorvino";
            }
        }
    }
}
