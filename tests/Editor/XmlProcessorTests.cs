/*
 * Tests a Lorvino XML processor against one sample document that holds an image object, a text
 * object, a background sound track that a path step plays, and a logo referenced from a style
 * rule. The tests cover packing a revision number in front of the compressed XML and reading it
 * back, reading compressed base64, collecting media, rewriting references to uploaded media, and
 * converting to and from the pez-compatible form. In that form, local links become package file
 * names and back. xUnit creates a fresh class instance for each test, so the constructor gives
 * every test its own processor with nothing carried over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.Logging;
using Lorvino.Desktop.Utils;
using Xunit;

namespace Lorvino.Desktop.Tests.Editor
{
    public class XmlProcessorTests
    {
        /// <summary>
        /// Every media link in the sample starts with this prefix, and the nested media manager
        /// treats a link as local only when it starts with this prefix, compared ignoring case.
        /// </summary>
        private const string LocalHost = "http://local.assets.example/";

        /// <summary>
        /// The image's source element holds the resource id as text before its url child, which the
        /// upload test reads through FirstChild. The track id snd1 appears three times, on the
        /// sound's bgTrackId, on the track itself and on the playTrack step, so a rewrite has to
        /// change all three to keep them matching.
        /// </summary>
        private const string LorvinoXml =
            "<zuiprezi>" +
            "<hash>first-hash</hash>" +
            "<style>Logo { src: url(" + LocalHost + "logo.png) }</style>" +
            "<zui-table>" +
            "<object id=\"img1\" type=\"image\"><source>res1<url>" + LocalHost + "photo.png</url></source><resource><id>res1</id><url>" + LocalHost + "photo.png</url></resource></object>" +
            "<object id=\"txt1\" type=\"text\"><p>Hello</p></object>" +
            "</zui-table>" +
            "<sound bgTrackId=\"snd1\"><t id=\"snd1\" url=\"" + LocalHost + "song.mp3\" resource=\"null\" /></sound>" +
            "<path><s><playTrack id=\"snd1\" /></s></path>" +
            "</zuiprezi>";

        /// <summary>
        /// The tests use this same compression instance and the same hash provider as the
        /// processor, so the input they compress and the hashes they expect match what the
        /// processor computes.
        /// </summary>
        private readonly CompressionLibrary compressionLibrary = new CompressionLibrary();
        private readonly HashProvider hashProvider = new HashProvider();
        private readonly CoreLorvinoXmlProcessor processor;

        public XmlProcessorTests()
        {
            processor = new CoreLorvinoXmlProcessor(compressionLibrary, new StructuredLogging(new LoggingManager()), new LocalHostMediaManager(), hashProvider, new KeyGenerator());
        }

        [Fact]
        public void RevisionBytes_RoundTripThroughExtract()
        {
            // The first four bytes are expected to hold the revision big-endian: revision 7
            // becomes 0, 0, 0, 7, and the compressed XML follows.
            var bytes = processor.CreateZuiLorvinoWithRevisionBytes(LorvinoXml, 7);

            Assert.Equal(new byte[] { 0, 0, 0, 7 }, bytes.Take(4).ToArray());
            var lorvinoXml = processor.ExtractCompressedLorvinoXmlWithExceptions(bytes);
            // The revision comes back as an unsigned value, and the hash is read from the
            // document's hash element.
            Assert.Equal(7u, lorvinoXml.Revision);
            Assert.Equal("first-hash", lorvinoXml.Hash);
            Assert.Equal(LorvinoXml, lorvinoXml.Xml);
        }

        [Fact]
        public void CreateLorvinoXml_ReadsCompressedBase64WithItsRevision()
        {
            var base64 = compressionLibrary.CompressWithZlibAndConvertToBase64(LorvinoXml);

            var lorvinoXml = processor.CreateLorvinoXml(base64, 12);

            Assert.Equal(12u, lorvinoXml.Revision);
            Assert.Equal("first-hash", lorvinoXml.Hash);
            // The hash taken while creating the object must equal the hash read directly from the
            // decompressed XML.
            Assert.Equal("first-hash", processor.GetLorvinoXmlHash(lorvinoXml.Xml));
        }

        [Fact]
        public void CreateLorvinoXml_RefusesAnEmptyXml()
        {
            // An empty string still compresses to valid base64, so the refusal has to come from
            // the empty XML itself and not from the decoding.
            var base64 = compressionLibrary.CompressWithZlibAndConvertToBase64(string.Empty);

            Assert.Throws<ArgumentException>(() => processor.CreateLorvinoXml(base64, 1));
        }

        [Fact]
        public void CollectMediaObjects_ListsImagesThenSoundsThenTheLogo()
        {
            // In the document the logo's style comes first, yet the expected order is images, then
            // sounds, then the logo, so the order follows media type and not document position.
            var media = processor.CollectMediaObjects(LorvinoXml);

            Assert.Equal(new[] { MediaType.Image, MediaType.Sound, MediaType.Logo }, media.Select(m => m.MediaType));
            Assert.Equal(new[] { LocalHost + "photo.png", LocalHost + "song.mp3", LocalHost + "logo.png" }, media.Select(m => m.Url));
            Assert.Equal(new[] { "img1", "snd1" }, media.Take(2).Select(m => m.ObjectId));
            // The logo is left out here: the image reports its resource element's id, and the
            // sound uses its track id as both object and resource id.
            Assert.Equal(new[] { "res1", "snd1" }, media.Take(2).Select(m => m.ResourceId));
        }

        [Fact]
        public void UpdateMediaProperties_PointsReferencesAtTheUploadedMedia()
        {
            // Entries are keyed by the original local URL, which is the Url that media collection
            // reports for each item.
            var uploaded = new Dictionary<string, UploadMediaEntity>
            {
                [LocalHost + "photo.png"] = new UploadMediaEntity { Url = "https://cdn.example/media/p1.png", ResourceId = "p1", ObjectId = "img1", MediaType = MediaType.Image },
                [LocalHost + "song.mp3"] = new UploadMediaEntity { Url = "https://cdn.example/media/s1.mp3", ResourceId = "s1", ObjectId = "snd1", MediaType = MediaType.Sound },
                [LocalHost + "logo.png"] = new UploadMediaEntity { Url = "https://cdn.example/media/l1.png", MediaType = MediaType.Logo }
            };

            var document = Load(processor.UpdateMediaProperties(LorvinoXml, uploaded));

            Assert.Equal("https://cdn.example/media/p1.png", Text(document, "//object[@id='img1']/source/url"));
            Assert.Equal("p1", document.SelectSingleNode("//object[@id='img1']/source").FirstChild.Value);
            Assert.Equal("p1", Text(document, "//object[@id='img1']/resource/id"));
            Assert.Equal("https://cdn.example/media/p1.png", Text(document, "//object[@id='img1']/resource/url"));
            Assert.Equal("s1", Attribute(document, "/zuiprezi/sound/t", "id"));
            Assert.Equal("https://cdn.example/media/s1.mp3", Attribute(document, "/zuiprezi/sound/t", "url"));
            // Changing the track id from snd1 to s1 must also update bgTrackId and the playTrack
            // step, or the sound would point at a track that no longer exists.
            Assert.Equal("s1", Attribute(document, "/zuiprezi/sound", "bgTrackId"));
            Assert.Equal("s1", Attribute(document, "/zuiprezi/path/s/playTrack", "id"));
            Assert.Equal("Logo { src: url(https://cdn.example/media/l1.png) }", Text(document, "/zuiprezi/style"));
        }

        [Fact]
        public void ConvertToPezCompatibleXml_NamesLocalMediaByTheirPackageFiles()
        {
            // Local links are replaced by the last path segment of each URL, and the image's
            // resource id also becomes that file name.
            var result = processor.ConvertToPezCompatibleXml(LorvinoXml);

            var document = Load(result.Xml);
            Assert.Equal("photo.png", Text(document, "//object[@id='img1']/source/url"));
            Assert.Equal("photo.png", Text(document, "//object[@id='img1']/resource/url"));
            Assert.Equal("photo.png", Text(document, "//object[@id='img1']/resource/id"));
            Assert.Equal("song.mp3", Attribute(document, "/zuiprezi/sound/t", "url"));
            Assert.Equal("song.mp3", Attribute(document, "/zuiprezi/path/s/playTrack", "id"));
            Assert.Equal("Logo { src: url(logo.png) }", Text(document, "/zuiprezi/style"));
            // The returned media keep the images, sounds, logo order and carry the package file
            // name as their resource id.
            Assert.Equal(new[] { "photo.png", "song.mp3", "logo.png" }, result.MediaEntities.Select(m => m.ResourceId));
        }

        [Fact]
        public void ConvertFromPezCompatibleXml_MapsPackageFilesToLocalUrlsAndTakesTheSyncValues()
        {
            // Appends a sync element so the reverse conversion has an online id, a title and a
            // hash to pick up.
            var pezXml = processor.ConvertToPezCompatibleXml(LorvinoXml).Xml
                .Replace("</zuiprezi>", "<sync><oid>online-1</oid><title>Talk</title><hash>synced-hash</hash></sync></zuiprezi>");

            var result = processor.ConvertFromPezCompatibleXml(pezXml);

            // A package file maps back to the local host plus the hash of its file name plus the
            // original extension, so photo.png becomes the local host, then the hash of
            // "photo.png", then ".png".
            var photoUrl = LocalHost + hashProvider.CalculateHash("photo.png") + ".png";
            var songUrl = LocalHost + hashProvider.CalculateHash("song.mp3") + ".mp3";
            var logoUrl = LocalHost + hashProvider.CalculateHash("logo.png") + ".png";
            var document = Load(result.Xml);
            Assert.Equal(photoUrl, Text(document, "//object[@id='img1']/source/url"));
            Assert.Equal(songUrl, Attribute(document, "/zuiprezi/sound/t", "url"));
            Assert.Equal("Logo { src: url(" + logoUrl + ") }", Text(document, "/zuiprezi/style"));
            Assert.Equal(new[] { photoUrl, songUrl, logoUrl }, result.MediaEntities.Select(m => m.Url));
            Assert.Equal(new[] { "photo.png", "song.mp3", "logo.png" }, result.MediaEntities.Select(m => m.OriginalFileName));
            Assert.Equal(Oid.Create("online-1"), result.Oid);
            Assert.Equal("Talk", result.Title);
            Assert.Equal("synced-hash", result.Hash);
            // The sync values are read out, then the sync element is emptied but left in place.
            Assert.Empty(document.SelectSingleNode("/zuiprezi/sync").ChildNodes);
        }

        private static XmlDocument Load(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return document;
        }

        /// <summary>
        /// SelectSingleNode returns null when the path matches nothing, so a missing node fails the
        /// test with a NullReferenceException.
        /// </summary>
        private static string Text(XmlDocument document, string xpath)
        {
            return document.SelectSingleNode(xpath).InnerText;
        }

        private static string Attribute(XmlDocument document, string xpath, string name)
        {
            return document.SelectSingleNode(xpath).Attributes[name].Value;
        }

        /// <summary>
        /// Media manager for absolute links; links on the local media host count as local.
        /// </summary>
        private class LocalHostMediaManager : IMediaManager
        {
            /// <summary>
            /// Returns null for links that are not absolute. For a local photo link, UnifiedUrl is
            /// the path "/photo.png" and FileName is the last segment "photo.png".
            /// </summary>
            public MediaEntity CreateMediaEntity(string url)
            {
                if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
                {
                    return null;
                }

                return new MediaEntity { Url = url, UnifiedUrl = uri.AbsolutePath, FileName = uri.Segments.Last() };
            }

            public bool IsLocalUrl(string url)
            {
                return url.StartsWith(LocalHost, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// The download members complete at once and fetch nothing, so none of the processor
            /// calls under test touch the network.
            /// </summary>
            public Task DownloadMediaIfNotExistingAsync(Lid lid, MediaEntity mediaEntity)
            {
                return Task.CompletedTask;
            }

            public Task<DownloadMissingMediaResult> DownloadMissingOnlineMediaAsync(Lid lid, MediaEntity mediaEntity)
            {
                return Task.FromResult(DownloadMissingMediaResult.AlreadyAvailable);
            }

            public Task<MediaDownloadResult> DownloadMediaAsync(Lid lid, MediaEntity mediaEntity)
            {
                return Task.FromResult(new MediaDownloadResult());
            }
        }
    }
}
