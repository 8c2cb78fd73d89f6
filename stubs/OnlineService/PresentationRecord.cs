// Stand-in for the online service: a presentation as the stand-in keeps it, its details in lorvinos.json and its files in presentations/<oid>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;

namespace OnlineService
{
    /// <summary>
    /// A presentation of the account with its content (content.xml) and preview (preview.png) in its folder.
    /// Content written into the folder from outside, as an online edit, counts as the next version, with the
    /// hash in its hash element ("UNKNOWN" when it has none).
    /// </summary>
    public class PresentationRecord : RemoteLorvinoInFolder
    {
        public const string ContentFileName = "content.xml";
        public const string PreviewFileName = "preview.png";

        private static readonly object RecordsLock = new object();

        [JsonProperty("hash")]
        public string Hash { get; set; }

        [JsonProperty("contentStamp")]
        public string ContentStamp { get; set; }

        /// <summary>
        /// How many times online editors were told of an upload.
        /// </summary>
        [JsonProperty("uploadNotifications")]
        public int UploadNotifications { get; set; }

        public static string FolderOf(string root, Oid oid)
        {
            return Path.Combine(root, "presentations", oid.Value);
        }

        /// <summary>
        /// Runs the change on the account's presentations and stores them.
        /// </summary>
        public static T Change<T>(string root, Func<List<PresentationRecord>, T> change)
        {
            lock (RecordsLock)
            {
                var records = OnlineServiceFolder.Read<List<PresentationRecord>>(root, LorvinoService.LorvinosFileName);
                records.ForEach(record => record.TakeContentWrittenFromOutside(root));
                T result = change(records);
                OnlineServiceFolder.Write(root, LorvinoService.LorvinosFileName, records);
                return result;
            }
        }

        public static PresentationRecord Find(List<PresentationRecord> records, Oid oid)
        {
            return records.Find(record => oid != null && record.Oid == oid);
        }

        /// <summary>
        /// Stores the content as the next version; without a hash the one in the content is taken.
        /// </summary>
        public void WriteContent(string root, string xml, string hash)
        {
            Directory.CreateDirectory(FolderOf(root, Oid));
            File.WriteAllText(Path.Combine(FolderOf(root, Oid), ContentFileName), xml);
            TakeContentWrittenFromOutside(root);
            Hash = hash ?? Hash;
        }

        public string ReadContent(string root)
        {
            string path = Path.Combine(FolderOf(root, Oid), ContentFileName);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        private void TakeContentWrittenFromOutside(string root)
        {
            string path = Path.Combine(FolderOf(root, Oid), ContentFileName);
            if (!File.Exists(path))
            {
                return;
            }

            byte[] content = File.ReadAllBytes(path);
            string stamp = Convert.ToBase64String(System.Security.Cryptography.SHA256.HashData(content));
            if (stamp == ContentStamp)
            {
                return;
            }

            Match hashElement = Regex.Match(File.ReadAllText(path), "<hash>([^<]+)</hash>");
            Hash = hashElement.Success ? hashElement.Groups[1].Value : "UNKNOWN";
            ContentStamp = stamp;
            Version++;
            LastModifiedAt = DateTime.UtcNow;
        }
    }
}
