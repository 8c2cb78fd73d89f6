/*
 * Both readers open the resource through OpenResource and return null when no resource is found.
 * OpenResource searches the entry assembly first and then the other loaded assemblies that are not
 * dynamic. The first assembly with any matching name wins, even if a later assembly holds an exact
 * match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Reads manifest resources whose names end with the given name, from the entry assembly first, then the other loaded assemblies.
    /// </summary>
    public class EmbeddedResourceManager : IEmbeddedResourceManager
    {
        public string ReadResourceFile(string resourceName)
        {
            using (Stream stream = OpenResource(resourceName))
            {
                if (stream == null)
                {
                    return null;
                }

                // The text is read as UTF-8 unless a byte order mark at its start names another
                // encoding.
                using (var reader = new StreamReader(stream, Encoding.UTF8, true))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public byte[] ReadBinaryResourceFile(string resourceName)
        {
            using (Stream stream = OpenResource(resourceName))
            {
                if (stream == null)
                {
                    return null;
                }

                using (var memoryStream = new MemoryStream())
                {
                    stream.CopyTo(memoryStream);
                    return memoryStream.ToArray();
                }
            }
        }

        private static Stream OpenResource(string resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
            {
                return null;
            }

            // The leading dot stops "b.js" from matching "ab.js", while "editor.js" still matches
            // "App.Assets.editor.js".
            string suffix = "." + resourceName;
            foreach (Assembly assembly in GetCandidateAssemblies())
            {
                string[] names;
                try
                {
                    names = assembly.GetManifestResourceNames();
                }
                catch (NotSupportedException)
                {
                    // An assembly that cannot list its resources is skipped rather than ending the
                    // search.
                    continue;
                }

                // Within one assembly the order of preference is an exact name, then a name ending
                // with the dotted suffix, then either of these ignoring case.
                string match = names.FirstOrDefault(name => string.Equals(name, resourceName, StringComparison.Ordinal))
                    ?? names.FirstOrDefault(name => name.EndsWith(suffix, StringComparison.Ordinal))
                    ?? names.FirstOrDefault(name => string.Equals(name, resourceName, StringComparison.OrdinalIgnoreCase)
                                                 || name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase));
                if (match != null)
                {
                    // The returned stream is disposed by the using block of the reader that called
                    // this method.
                    return assembly.GetManifestResourceStream(match);
                }
            }

            return null;
        }

        private static IEnumerable<Assembly> GetCandidateAssemblies()
        {
            // GetEntryAssembly can return null, for example when the process is started from
            // unmanaged code, so only a non-null entry assembly is yielded.
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly != null)
            {
                yield return entryAssembly;
            }

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // The entry assembly is skipped here because it has already been searched. Dynamic
                // assemblies are skipped because they have no manifest resources to list.
                if (assembly != entryAssembly && !assembly.IsDynamic)
                {
                    yield return assembly;
                }
            }
        }
    }
}
