// Stand-in for the online service: the folder on this machine where the stand-in keeps the server's state.
using System;
using System.IO;
using Newtonsoft.Json;

namespace OnlineService
{
    /// <summary>
    /// The folder the environment variable LORVINO_ONLINE_SERVICE_ROOT names, or else "Lorvino Online Service"
    /// in the user's local application data. Its JSON files are read and written whole.
    /// </summary>
    public static class OnlineServiceFolder
    {
        public const string RootVariable = "LORVINO_ONLINE_SERVICE_ROOT";

        private static readonly object FileLock = new object();

        public static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable(RootVariable);
                return string.IsNullOrEmpty(root)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lorvino Online Service")
                    : root;
            }
        }

        /// <summary>
        /// The file a URL of the stand-in names: a path relative to its folder, a file URI or path of its own,
        /// or a web URL, whose host is a folder in the stand-in's folder (https://content.uploads.example/media/a/b.png is
        /// content.uploads.example/media/a/b.png there).
        /// </summary>
        public static string PathOf(string root, string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return Path.Combine(root, url);
            }

            return uri.IsFile ? uri.LocalPath : Path.Combine(root, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath.TrimStart('/')));
        }

        /// <summary>
        /// The content of the JSON file in the folder; a new T when the file is not there.
        /// </summary>
        public static T Read<T>(string root, string fileName) where T : new()
        {
            lock (FileLock)
            {
                string path = Path.Combine(root, fileName);
                if (!File.Exists(path))
                {
                    return new T();
                }

                return JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) ?? new T();
            }
        }

        public static void Write<T>(string root, string fileName, T content)
        {
            lock (FileLock)
            {
                Directory.CreateDirectory(root);
                File.WriteAllText(Path.Combine(root, fileName), JsonConvert.SerializeObject(content, Formatting.Indented));
            }
        }
    }
}
