/*
 * Keeps registry values in an in-memory dictionary. A name that was never set reads as null, and
 * setting a name again replaces its value.
 */
using System.Collections.Generic;
using JalleRio.Windows.Common.Interfaces;

namespace Lorvino.Desktop.Tests.SignIn
{
    public class MemoryRegistryStorage : IRegistryStorage
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public string GetValue(string name)
        {
            string value;
            return this.values.TryGetValue(name, out value) ? value : null;
        }

        public void SetValue(string name, string value)
        {
            this.values[name] = value;
        }
    }
}
