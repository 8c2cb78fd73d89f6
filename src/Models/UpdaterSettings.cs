/*
 * The updater settings: whether updates install automatically, and the appcast URL.
 */
namespace Lorvino.Desktop.Models
{
    public class UpdaterSettings
    {
        public bool IsAutoUpdate { get; set; }

        public string AppcastUrl { get; set; }
    }
}
