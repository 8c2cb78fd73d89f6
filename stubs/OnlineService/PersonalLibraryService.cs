// Stand-in for the online service's personal object library and frame suggestions (IPersonalLibraryService), kept in its folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OnlineService
{
    /// <summary>
    /// The saved objects are listed in personal-library.json, their files are under objectlibrary.lorvino.com/objects
    /// (served by their URLs, see OnlineServiceFolder.PathOf). An object is posted as JSON with its "object_xml" text and
    /// its "object_thumbnail" in base64; the other fields are kept. The frames are the list in frames.json; a search
    /// posts {"query": ...} and gets the frames whose "name" holds it.
    /// </summary>
    public class PersonalLibraryService : IPersonalLibraryService
    {
        public const string ObjectsFileName = "personal-library.json";
        public const string FramesFileName = "frames.json";

        private readonly string root;

        public PersonalLibraryService()
        {
            this.root = OnlineServiceFolder.Root;
        }

        public Task<string> GetObjectsJson()
        {
            return Task.FromResult(new JObject { ["user_objects"] = new JArray(ReadObjects()) }.ToString());
        }

        public Task<string> AddObject(byte[] postData)
        {
            JObject libraryObject;
            try
            {
                libraryObject = JObject.Parse(Encoding.UTF8.GetString(postData));
            }
            catch (JsonException)
            {
                return Task.FromResult<string>(null);
            }

            var id = Guid.NewGuid().ToString("N");
            var urls = new JObject
            {
                ["object_xml"] = "https://objectlibrary.lorvino.com/objects/" + id + ".xml",
                ["object_thumbnail"] = "https://objectlibrary.lorvino.com/objects/" + id + ".png"
            };
            WriteFile((string)urls["object_xml"], Encoding.UTF8.GetBytes((string)libraryObject["object_xml"] ?? string.Empty));
            WriteFile((string)urls["object_thumbnail"], Convert.FromBase64String((string)libraryObject["object_thumbnail"] ?? string.Empty));
            libraryObject.Remove("object_xml");
            libraryObject.Remove("object_thumbnail");
            libraryObject["id"] = id;
            libraryObject["content_access_urls"] = urls;

            var objects = ReadObjects();
            objects.Add(libraryObject);
            OnlineServiceFolder.Write(this.root, ObjectsFileName, objects);

            return Task.FromResult(libraryObject.ToString());
        }

        public Task<string> DeleteObject(string objectId)
        {
            var objects = ReadObjects();
            var libraryObject = objects.FirstOrDefault(candidate => (string)candidate["id"] == objectId);
            if (libraryObject == null)
            {
                return Task.FromResult<string>(null);
            }

            objects.Remove(libraryObject);
            OnlineServiceFolder.Write(this.root, ObjectsFileName, objects);
            foreach (var url in ((JObject)libraryObject["content_access_urls"]).PropertyValues())
            {
                File.Delete(OnlineServiceFolder.PathOf(this.root, (string)url));
            }

            return Task.FromResult(libraryObject.ToString());
        }

        public Task<string> GetFrameRecommendationsJson()
        {
            return Task.FromResult(FramesJson(OnlineServiceFolder.Read<List<JObject>>(this.root, FramesFileName)));
        }

        public Task<string> SearchForFrames(byte[] postData)
        {
            var query = (string)JObject.Parse(Encoding.UTF8.GetString(postData))["query"] ?? string.Empty;
            var frames = OnlineServiceFolder.Read<List<JObject>>(this.root, FramesFileName)
                .Where(frame => ((string)frame["name"] ?? string.Empty).IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0);

            return Task.FromResult(FramesJson(frames));
        }

        private static string FramesJson(IEnumerable<JObject> frames)
        {
            return new JObject { ["frames"] = new JArray(frames) }.ToString();
        }

        private List<JObject> ReadObjects()
        {
            return OnlineServiceFolder.Read<List<JObject>>(this.root, ObjectsFileName);
        }

        private void WriteFile(string url, byte[] content)
        {
            var path = OnlineServiceFolder.PathOf(this.root, url);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, content);
        }
    }
}
