/*
 * Reads and rewrites presentation XML around its image, video, sound, logo, sync and hash nodes,
 * and packs or unpacks it as zlib-compressed content. Each public operation parses the string into
 * an XmlDocument through LoadNormalizedXmlContent with no XmlResolver, selects media nodes with
 * the XPath constants, edits them in place, and serialises the result through GenerateXml.
 * CollectMediaObjects and ConvertToPezCompatibleXml build UploadMediaEntity lists through
 * mediaManager. UpdateMediaProperties writes uploaded ids and URLs back, matched by URL, and
 * ConvertFromPezCompatibleXml turns bare file names into hashed local URLs. GetPezObjectUrl and
 * IsLocalUrl use the same host string, so URLs made by the first are recognised by the second.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using JalleRio.Windows.Common;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils;

namespace Lorvino.Desktop.Utils
{
    public class CoreLorvinoXmlProcessor : LorvinoXmlProcessor, ICoreLorvinoXmlProcessor
    {
        private const string HashXPath = "/zuiprezi/hash";
        private const string CssStyleXPath = "/zuiprezi/style";
        private const string ImageVideoObjectTypeNode = "type";
        private const string ImageVideoObjectPropertiesNode = "resource";
        private static readonly string ImageVideoObjectXPath = string.Format("//object[@{0}=\"image\" or @{0}=\"video\"]", ImageVideoObjectTypeNode);
        private const string ImageVideoObjectIdNode = "id";
        private const string ImageVideoObjectUrlNode = "url";
        private const string ImageVideoObjectSourceNode = "source";
        private const string ImageVideoObjectSourceUrlNode = "sourceUrl";
        /// <summary>
        /// Sound tracks are the t children of the root's sound element; each carries id, url and
        /// resource attributes that the sound methods read and write.
        /// </summary>
        private const string AudioObjectXPath = "/zuiprezi/sound/t";
        private const string AudioObjectIdAttribute = "id";
        private const string AudioObjectUrlAttribute = "url";
        private const string AudioObjectResourceAttribute = "resource";
        /// <summary>
        /// Attribute on the parent sound element holding the id of one of its tracks; it is kept
        /// equal to that track's id when the id is rewritten.
        /// </summary>
        private const string AudioObjectParentBackgroundTrackIdAttribute = "bgTrackId";

        private const string PathPlayTrackObjectXPath = "/zuiprezi/path/s/playTrack";
        /// <summary>
        /// Format argument is a sound object id; selects every path step playTrack that refers to
        /// that track.
        /// </summary>
        private const string PathPlayTrackObjectXPathWithId = "/zuiprezi/path/s/playTrack[@id='{0}']";
        private const string PathPlayTrackObjectIdAttribute = "id";

        private const string SyncObjectXPath = "/zuiprezi/sync";
        private const string SyncObjectOidNode = "oid";
        private const string SyncObjectTitleNode = "title";
        private const string SyncObjectHashNode = "hash";

        private readonly ICompressionLibrary compressionLibrary;
        private readonly IStructuredLogging structuredLogging;
        private readonly IMediaManager mediaManager;
        private readonly IHashProvider hashProvider;
        private readonly IKeyGenerator keyGenerator;

        /// <summary>
        /// The first three dependencies also go to the base class; all five are kept here for this
        /// class's own methods.
        /// </summary>
        public CoreLorvinoXmlProcessor(
                ICompressionLibrary compressionLibrary,
                IStructuredLogging structuredLogging,
                IMediaManager mediaManager,
                IHashProvider hashProvider,
                IKeyGenerator keyGenerator)
                : base(compressionLibrary, mediaManager, hashProvider)
        {
            this.compressionLibrary = compressionLibrary;
            this.structuredLogging = structuredLogging;
            this.mediaManager = mediaManager;
            this.hashProvider = hashProvider;
            this.keyGenerator = keyGenerator;
        }

        /// <summary>
        /// A null result from the base extraction is passed through; otherwise the XML is
        /// normalised and its hash read, keeping the base revision. If parsing fails, the hash is
        /// null and the content is left as extracted.
        /// </summary>
        public override LorvinoXml ExtractCompressedLorvinoXmlWithExceptions(byte[] byteArrayContent)
        {
            var lorvinoXml = base.ExtractCompressedLorvinoXmlWithExceptions(byteArrayContent);
            if (lorvinoXml == null)
            {
                return null;
            }

            var content = lorvinoXml.Xml;
            var hash = GetHashAndNormalizeLorvinoXml(ref content);

            return new LorvinoXml(content, lorvinoXml.Revision, hash);
        }

        /// <summary>
        /// Base64 decoding throws FormatException on malformed input, and an empty decompressed
        /// string throws ArgumentException before any hashing.
        /// </summary>
        public LorvinoXml CreateLorvinoXml(string lorvinoXmlAsBase64, uint revision)
        {
            var lorvinoBase64 = Convert.FromBase64String(lorvinoXmlAsBase64);
            var lorvinoRaw = this.compressionLibrary.DecompressWithZlib(lorvinoBase64);
            if (string.IsNullOrEmpty(lorvinoRaw))
            {
                throw new ArgumentException("Xml is null or empty");
            }

            var hash = GetHashAndNormalizeLorvinoXml(ref lorvinoRaw);

            return new LorvinoXml(lorvinoRaw, revision, hash);
        }

        /// <summary>
        /// Output layout is the revision bytes followed by the zlib-compressed XML; for example,
        /// 100 compressed bytes give a 104-byte array.
        /// </summary>
        public byte[] CreateZuiLorvinoWithRevisionBytes(string lorvinoXmlContent, uint lorvinoXmlVersion)
        {
            var compressedContent = compressionLibrary.CompressWithZlibAndConvertToBase64(lorvinoXmlContent);

            // The base64 text from the library is decoded straight back, to get the raw compressed
            // bytes that go into the result.
            var lorvinoRaw = Convert.FromBase64String(compressedContent);

            // This decompression only checks that the compressed bytes round-trip to a non-empty
            // string; its text is not used further.
            var decompressedString = compressionLibrary.DecompressWithZlib(lorvinoRaw);
            if (string.IsNullOrEmpty(decompressedString))
            {
                throw new ArgumentException("Xml is null or empty");
            }

            // A uint gives four bytes from BitConverter, which are passed through ChangeEndianness
            // before being placed first in the result.
            var revisionBytes = BitConverter.GetBytes(lorvinoXmlVersion).ChangeEndianness();

            var result = new byte[lorvinoRaw.Length + revisionBytes.Length];
            System.Buffer.BlockCopy(revisionBytes, 0, result, 0, revisionBytes.Length);
            System.Buffer.BlockCopy(lorvinoRaw, 0, result, revisionBytes.Length, lorvinoRaw.Length);

            return result;
        }

        /// <summary>
        /// The ref string is replaced with the re-serialised document once the source URLs are
        /// normalised, and then the root hash text is returned. Any exception is logged and gives
        /// null; the string is changed only if serialisation was reached before the failure.
        /// </summary>
        public virtual string GetHashAndNormalizeLorvinoXml(ref string lorvinoXml)
        {
            try
            {
                var xmlDocument = new XmlDocument { XmlResolver = null };
                xmlDocument.LoadNormalizedXmlContent(lorvinoXml);

                var imageAndVideoNodes = xmlDocument.SelectNodes(ImageVideoObjectXPath);
                foreach (XmlNode imgOrVid in imageAndVideoNodes)
                {
                    // if the value of the "url" property of the object's "source" node is the local url, and the current media object is not an uploaded media we have to restore it
                    NormalizeImageVideObjectUrlIfNeeded(xmlDocument, imgOrVid);
                }

                lorvinoXml = GenerateXml(xmlDocument);

                var hashNode = xmlDocument.SelectSingleNode(HashXPath);
                return hashNode != null ? hashNode.InnerText : null;
            }
            catch (Exception ex)
            {
                structuredLogging.LogException(ex);
                return null;
            }
        }       

        /// <summary>
        /// OmitXmlDeclaration keeps the output free of an XML declaration line.
        /// </summary>
        private string GenerateXml(XmlDocument xmlDocument)
        {
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true };
            using (var stringWriter = new StringWriter())
            using (var xmlTextWriter = XmlWriter.Create(stringWriter, settings))
            {
                xmlDocument.WriteTo(xmlTextWriter);
                // Flushing before reading the StringBuilder makes sure any output still buffered
                // in the writer is included.
                xmlTextWriter.Flush();

                return stringWriter.GetStringBuilder().ToString();
            }
        }
        
        private void NormalizeImageVideObjectUrlIfNeeded(XmlDocument xmlDocument, XmlNode imgOrVid)
        {
            var mediaResourceNode = imgOrVid.SelectSingleNode(string.Format("{0}/{1}", ImageVideoObjectPropertiesNode, ImageVideoObjectUrlNode));
            // The object must have a source child with a url child; if either is missing, the
            // indexer gives null and this access throws.
            var sourceUrl = imgOrVid[ImageVideoObjectSourceNode][ImageVideoObjectUrlNode].InnerText;
            var resourceUrl = mediaResourceNode?.InnerText;

            if (string.IsNullOrEmpty(sourceUrl) || mediaManager.IsLocalUrl(sourceUrl))
            {
                if (!string.IsNullOrEmpty(resourceUrl) && !mediaManager.IsLocalUrl(resourceUrl))
                {
                    // the resource node has information about which file we should actually use
                    // the url node in the "source" node is just a fall back in case something goes wrong
                    imgOrVid[ImageVideoObjectSourceNode][ImageVideoObjectUrlNode].InnerText = resourceUrl;
                }
            }
        }

        /// <summary>
        /// Reads the root hash without changing anything; it returns null when there is no hash
        /// node, or when parsing throws, after logging the exception.
        /// </summary>
        public virtual string GetLorvinoXmlHash(string lorvinoXml)
        {
            try
            {
                var xmlDocument = new XmlDocument { XmlResolver = null };
                xmlDocument.LoadNormalizedXmlContent(lorvinoXml);

                var hashNode = xmlDocument.SelectSingleNode(HashXPath);
                return hashNode != null ? hashNode.InnerText : null;
            }
            catch (Exception ex)
            {
                structuredLogging.LogException(ex);
                return null;
            }
        }


        /// <summary>
        /// Entities come in a fixed order: images and videos in document order, then sound tracks,
        /// then at most one logo. Parse errors are not caught here and reach the caller.
        /// </summary>
        public UploadMediaEntity[] CollectMediaObjects(string lorvinoXmlContent)
        {
            var xmlDocument = new XmlDocument { XmlResolver = null };
            xmlDocument.LoadNormalizedXmlContent(lorvinoXmlContent);

            var result = new List<UploadMediaEntity>();

            var imageAndVideoNodes = xmlDocument.SelectNodes(ImageVideoObjectXPath);
            foreach (XmlNode imgOrVid in imageAndVideoNodes)
            {
                var mediaEntity = CreateImageOrVideoEntity(imgOrVid);
                if (mediaEntity != null)
                {
                    result.Add(mediaEntity);
                }
            }

            var soundNodes = xmlDocument.SelectNodes(AudioObjectXPath);
            foreach (XmlNode sound in soundNodes)
            {
                var mediaEntity = CreateSoundEntity(sound);
                if (mediaEntity != null)
                {
                    result.Add(mediaEntity);
                }
            }

            var styleNode = xmlDocument.SelectSingleNode(CssStyleXPath);
            if (styleNode != null)
            {
                var mediaEntity = CreateLogoEntity(styleNode.InnerText);
                if (mediaEntity != null)
                {
                    // The logo entity from mediaManager is converted and tagged as Logo, because
                    // CreateLogoEntity returns a plain MediaEntity.
                    var uploadMediaEntity = mediaEntity.ToUploadMediaEntity();
                    uploadMediaEntity.MediaType = MediaType.Logo;

                    // A non-local logo URL gets the fixed ResourceId text "already uploaded",
                    // while a local one keeps whatever ToUploadMediaEntity set.
                    if (!IsLocalUrl(uploadMediaEntity.Url))
                    {
                        uploadMediaEntity.ResourceId = "already uploaded";
                    }

                    result.Add(uploadMediaEntity);
                }
            }

            return result.ToArray();
        }
        
        /// <summary>
        /// The URL comes from resource/url when present, else from source/url. The type attribute
        /// "image" gives Image, and any other value matched by the XPath, namely "video", gives
        /// Video. Callers skip a null result.
        /// </summary>
        private UploadMediaEntity CreateImageOrVideoEntity(XmlNode imgOrVid)
        {
            var url = GetImageOrVideoResourceUrl(imgOrVid);

            var mediaEntity = mediaManager.CreateMediaEntity(url).ToUploadMediaEntity();
            if (mediaEntity != null)
            {
                mediaEntity.ObjectId = imgOrVid.Attributes[ImageVideoObjectIdNode].Value;
                mediaEntity.MediaType = imgOrVid.Attributes[ImageVideoObjectTypeNode].Value == "image" ? MediaType.Image : MediaType.Video;
                mediaEntity.ResourceId = TryGetImageOrVideoResourceId(imgOrVid);
            }

            return mediaEntity;
        }

        /// <summary>
        /// Prefers resource/id. Otherwise it uses the trimmed value of source's first child, so a
        /// text node " abc " gives "abc". Any exception, such as no source element or a first child
        /// with no value, gives null.
        /// </summary>
        private static string TryGetImageOrVideoResourceId(XmlNode imgOrVid)
        {
            var mediaResourceNode = imgOrVid.SelectSingleNode(string.Format("{0}/{1}", ImageVideoObjectPropertiesNode, ImageVideoObjectIdNode));
            if (mediaResourceNode != null)
            {
                return mediaResourceNode.InnerText;
            }

            try
            {
                return imgOrVid[ImageVideoObjectSourceNode].FirstChild.Value.Trim();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same two sources in reverse order: source's first child is tried first. When that child
        /// is an element, its Value is null and Trim throws, so resource/id is used instead; if
        /// that is absent too, null is returned.
        /// </summary>
        private static string TryGetImageOrVideoResourceIdFromPezXml(XmlNode imgOrVid)
        {
            try
            {
                return imgOrVid[ImageVideoObjectSourceNode].FirstChild.Value.Trim();
            }
            catch
            {
                var mediaResourceNode = imgOrVid.SelectSingleNode(string.Format("{0}/{1}", ImageVideoObjectPropertiesNode, ImageVideoObjectIdNode));
                if (mediaResourceNode != null)
                {
                    return mediaResourceNode.InnerText;
                }
            }

            return null;
        }

        private static string GetImageOrVideoResourceUrl(XmlNode imgOrVid)
        {
            var mediaResourceNode = imgOrVid.SelectSingleNode(string.Format("{0}/{1}", ImageVideoObjectPropertiesNode, ImageVideoObjectUrlNode));
            // Without resource/url, the object must have source/url, or the indexer access throws.
            return mediaResourceNode == null ? imgOrVid[ImageVideoObjectSourceNode][ImageVideoObjectUrlNode].InnerText : mediaResourceNode.InnerText;
        }

        private UploadMediaEntity CreateSoundEntity(XmlNode sound)
        {
            // The url attribute is required; a track without it makes this access throw.
            var url = sound.Attributes[AudioObjectUrlAttribute].Value;

            var mediaEntity = mediaManager.CreateMediaEntity(url).ToUploadMediaEntity();
            if (mediaEntity != null)
            {
                // For sounds, the track's id attribute serves as both object id and resource id,
                // and UpdateMediaProperties and UpdateSoundObjectProperties later match on it.
                mediaEntity.ObjectId = mediaEntity.ResourceId = sound.Attributes[AudioObjectIdAttribute].Value;
                mediaEntity.MediaType = MediaType.Sound;
            }

            return mediaEntity;
        }

        public virtual MediaEntity CreateLogoEntity(string cssContent)
        {
            // A blank or whitespace logo URL from the CSS gives null, so callers add no logo
            // entity.
            var logoUrl = LogoCssHelper.GetLogoUrl(cssContent);
            return !string.IsNullOrWhiteSpace(logoUrl) ? mediaManager.CreateMediaEntity(logoUrl) : null;
        }

        /// <summary>
        /// The dictionary is keyed by the URL the media had before upload, and each value carries
        /// the new ResourceId and Url. Images and videos match on source/url text, and sound tracks
        /// on their url attribute. Path play tracks match on ObjectId, which still holds the old
        /// track id. The logo entry has its old URL replaced inside the style text.
        /// </summary>
        public string UpdateMediaProperties(string lorvinoXmlContent, IDictionary<string, UploadMediaEntity> updatedMediaEntitiesByUrl)
        {
            var xmlDocument = new XmlDocument { XmlResolver = null };
            xmlDocument.LoadNormalizedXmlContent(lorvinoXmlContent);

            var imageAndVideoNodes = xmlDocument.SelectNodes(ImageVideoObjectXPath);
            foreach (XmlNode imgOrVid in imageAndVideoNodes)
            {
                var url = imgOrVid[ImageVideoObjectSourceNode][ImageVideoObjectUrlNode].InnerText;
                UploadMediaEntity mediaEntity;

                if (updatedMediaEntitiesByUrl.TryGetValue(url, out mediaEntity))
                {
                    UpdateImageVideoObjectProperties(xmlDocument, imgOrVid, mediaEntity);
                }
                else
                {
                    // if the value of the "url" property of the object's "source" node is the local url, and the current media object is not an uploaded media we have to restore it
                    NormalizeImageVideObjectUrlIfNeeded(xmlDocument, imgOrVid);
                }
            }

            var soundNodes = xmlDocument.SelectNodes(AudioObjectXPath);
            foreach (XmlNode sound in soundNodes)
            {
                var url = sound.Attributes[AudioObjectUrlAttribute].Value;

                UploadMediaEntity mediaEntity;
                if (updatedMediaEntitiesByUrl.TryGetValue(url, out mediaEntity))
                {
                    // Rewriting the track id here does not affect the playTrack loop below, which
                    // compares against the entities' ObjectId rather than the document's track
                    // ids.
                    UpdateSoundObjectProperties(sound, mediaEntity.ResourceId, mediaEntity.Url);
                }
            }

            var pathTracks = xmlDocument.SelectNodes(PathPlayTrackObjectXPath);

            foreach (XmlNode pathTrack in pathTracks)
            {
                var idAttribute = pathTrack.Attributes[PathPlayTrackObjectIdAttribute];
                // Every playTrack scans all entity values and takes the first whose ObjectId
                // equals its id; a track with no id attribute makes idAttribute.Value throw.
                var mediaEntity = updatedMediaEntitiesByUrl.Select(x => x.Value).FirstOrDefault(x => x.ObjectId == idAttribute.Value);
                if (mediaEntity != null)
                {
                    idAttribute.Value = mediaEntity.ResourceId;
                }
            }

            var styleNode = xmlDocument.SelectSingleNode(CssStyleXPath);
            if (styleNode != null)
            {
                // Only the first Logo entry is applied, because the loop breaks after it; the key
                // is the old URL and is replaced wherever it appears in the CSS text.
                foreach (var updatedMediaEntity in updatedMediaEntitiesByUrl) 
                {
                    if (updatedMediaEntity.Value.MediaType == MediaType.Logo)
                    {
                        styleNode.InnerText = styleNode.InnerText.Replace(updatedMediaEntity.Key, updatedMediaEntity.Value.Url);
                        break;
                    }
                }
            }

            return GenerateXml(xmlDocument);
        }

        /// <summary>
        /// Applies only the source-URL restoration used in GetHashAndNormalizeLorvinoXml, without
        /// catching errors or reading the hash.
        /// </summary>
        public string NormalizeUrlsIfNeeded(string lorvinoXmlContent)
        {
            var xmlDocument = new XmlDocument { XmlResolver = null };
            xmlDocument.LoadNormalizedXmlContent(lorvinoXmlContent);

            var imageAndVideoNodes = xmlDocument.SelectNodes(ImageVideoObjectXPath);
            foreach (XmlNode imgOrVid in imageAndVideoNodes)
            {
                // if the value of the "url" property of the object's "source" node is the local url, and the current media object is not an uploaded media we have to restore it
                NormalizeImageVideObjectUrlIfNeeded(xmlDocument, imgOrVid);
            }

            return GenerateXml(xmlDocument);
        }

        /// <summary>
        /// The parent's bgTrackId is compared with the old id before idAttribute is overwritten;
        /// reversing these steps would stop the background reference from being updated. For
        /// example, bgTrackId "s1", id "s1" and resourceId "r9" end as "r9" and "r9". A bgTrackId
        /// naming another track is left alone.
        /// </summary>
        private static void UpdateSoundObjectProperties(XmlNode sound, string resourceId, string url)
        {
            var bgTrackAttribute = sound.ParentNode.Attributes[AudioObjectParentBackgroundTrackIdAttribute];
            var idAttribute = sound.Attributes[AudioObjectIdAttribute];
            if (bgTrackAttribute != null && bgTrackAttribute.Value == idAttribute.Value)
            {
                bgTrackAttribute.Value = resourceId;
            }

            idAttribute.Value = resourceId;
            sound.Attributes[AudioObjectUrlAttribute].Value = url;
        }

        /// <summary>
        /// Writes the uploaded id and URL into resource/id and resource/url, puts the resource id
        /// into the text of source's first child, and sets source/url, creating it if needed.
        /// Nothing under source changes when there is no source element.
        /// </summary>
        private static void UpdateImageVideoObjectProperties(XmlDocument xmlDocument, XmlNode imgOrVid, UploadMediaEntity uploadedMediaEntity)
        {
            AddOrUpdateImageVideoResourceNode(xmlDocument, imgOrVid, uploadedMediaEntity);

            var sourceNode = imgOrVid.SelectSingleNode(ImageVideoObjectSourceNode);
            if (sourceNode != null)
            {
                if (sourceNode.FirstChild != null)
                {
                    sourceNode.FirstChild.InnerText = uploadedMediaEntity.ResourceId;
                }

                var sourceUrlNode = sourceNode.SelectSingleNode(ImageVideoObjectUrlNode);
                if (sourceUrlNode == null)
                {
                    sourceUrlNode = xmlDocument.CreateNode(XmlNodeType.Element, ImageVideoObjectUrlNode, null);
                    sourceNode.AppendChild(sourceUrlNode);
                }

                sourceUrlNode.InnerText = uploadedMediaEntity.Url;
            }
        }

        /// <summary>
        /// Creates the resource element and its id and url children only when they are missing, so
        /// repeated calls update rather than duplicate. The returned url node is not used by the
        /// callers here.
        /// </summary>
        private static XmlNode AddOrUpdateImageVideoResourceNode(XmlDocument xmlDocument, XmlNode imgOrVid, UploadMediaEntity uploadedMediaEntity)
        {
            var resourceNode = imgOrVid.SelectSingleNode(ImageVideoObjectPropertiesNode);
            if (resourceNode == null)
            {
                resourceNode = xmlDocument.CreateNode(XmlNodeType.Element,ImageVideoObjectPropertiesNode, null);
                imgOrVid.AppendChild(resourceNode);
            }

            var idNode = resourceNode.SelectSingleNode(ImageVideoObjectIdNode);
            if (idNode == null)
            {
                idNode = xmlDocument.CreateNode(XmlNodeType.Element, ImageVideoObjectIdNode, null);
                resourceNode.AppendChild(idNode);
            }
            idNode.InnerText = uploadedMediaEntity.ResourceId;

            var urlNode = resourceNode.SelectSingleNode(ImageVideoObjectUrlNode);
            if (urlNode == null)
            {
                urlNode = xmlDocument.CreateNode(XmlNodeType.Element, ImageVideoObjectUrlNode, null);
                resourceNode.AppendChild(urlNode);
            }
            urlNode.InnerText = uploadedMediaEntity.Url;

            return urlNode;
        }

        /// <summary>
        /// Collects the same media as CollectMediaObjects but also rewrites each node so that media
        /// can be referred to by bare file name. The returned entities carry the ResourceId values
        /// written into the XML.
        /// </summary>
        public ConvertToPezCompatibleResult ConvertToPezCompatibleXml(string lorvinoXmlContent)
        {
            var xmlDocument = new XmlDocument { XmlResolver = null };
            xmlDocument.LoadNormalizedXmlContent(lorvinoXmlContent);

            var result = new List<UploadMediaEntity>();

            var imageAndVideoNodes = xmlDocument.SelectNodes(ImageVideoObjectXPath);
            foreach (XmlNode imgOrVid in imageAndVideoNodes) {
                var mediaEntity = CreateImageOrVideoEntity(imgOrVid);
                if (mediaEntity != null) {
                    result.Add(mediaEntity);
                    UpdateImageOrVideoNodeToBePezCompatible(xmlDocument, imgOrVid, mediaEntity);
                }
            }

            var soundNodes = xmlDocument.SelectNodes(AudioObjectXPath);
            foreach (XmlNode sound in soundNodes)
            {
                var mediaEntity = CreateSoundEntity(sound);
                if (mediaEntity != null)
                {
                    result.Add(mediaEntity);
                    // The playTrack query uses ObjectId, which still equals the sound's original
                    // id attribute, because ObjectId is not changed by
                    // UpdateSoundNodeToBePezCompatible.
                    UpdateSoundNodeToBePezCompatible(sound, mediaEntity, xmlDocument.SelectNodes(string.Format(PathPlayTrackObjectXPathWithId, mediaEntity.ObjectId)));
                }
            }

            var styleNode = xmlDocument.SelectSingleNode(CssStyleXPath);
            if (styleNode != null)
            {
                var mediaEntity = CreateLogoEntity(styleNode.InnerText);
                if (mediaEntity != null)
                {
                    var uploadMediaEntity = mediaEntity.ToUploadMediaEntity();
                    uploadMediaEntity.MediaType = MediaType.Logo;
                    result.Add(uploadMediaEntity);

                    // A logo ResourceId is its file name whether local or not, so a URL without a
                    // usable slash gives a null ResourceId.
                    var fileName = GetFileNameFromUrl(uploadMediaEntity.Url);
                    uploadMediaEntity.ResourceId = fileName;

                    if (IsLocalUrl(mediaEntity.Url))
                    {
                        // Only a local logo URL in the CSS is replaced by the bare file name; a
                        // remote logo URL stays in the style text.
                        styleNode.InnerText = styleNode.InnerText.Replace(uploadMediaEntity.Url, fileName);
                    }
                }
            }

            var lorvinoXml = GenerateXml(xmlDocument);
            return new ConvertToPezCompatibleResult(lorvinoXml, result.ToArray());
        }

        /// <summary>
        /// Does nothing when the URL has no file name. For a local URL, source's first child,
        /// source/url, resource/url and resource/id all become the file name. For a remote URL, the
        /// resource node takes the entity's id and URL, and source/url gets the resource id with
        /// the file's extension.
        /// </summary>
        private void UpdateImageOrVideoNodeToBePezCompatible(XmlDocument xmlDocument, XmlNode imgOrVid, UploadMediaEntity mediaEntity)
        {
            // in this step we udpate the url node in the media node / source / url tag with the actual media file the resource contain
            // we leave the source / source_url node with the outdated one as it is the fallback the PEZ client will use (other clients will ignore this)
            var fileName = GetFileNameFromUrl(mediaEntity.Url);
            if (fileName == null)
            {
                return;
            }

            // if the resource we are using is local, then there is no such media on the server, so we should actually change the resource node to point to the current media
            if (IsLocalUrl(mediaEntity.Url))
            {
                var sourceNode = imgOrVid.SelectSingleNode(ImageVideoObjectSourceNode);
                if (sourceNode != null)
                {
                    if (sourceNode.FirstChild != null)
                    {
                        sourceNode.FirstChild.InnerText = fileName;
                    }

                    var fallbackSourceUrlNode = sourceNode.SelectSingleNode(ImageVideoObjectUrlNode);
                    if (fallbackSourceUrlNode != null)
                    {
                        fallbackSourceUrlNode.InnerText = fileName;
                    }

                    // Remarks: for consistency we have to set this properly
                    mediaEntity.ResourceId = fileName;
                }

                var resourceUrlNode = imgOrVid.SelectSingleNode(string.Format("{0}/{1}", ImageVideoObjectPropertiesNode, ImageVideoObjectUrlNode));
                if (resourceUrlNode != null)
                {
                    resourceUrlNode.InnerText = fileName;
                }

                var resourceIdNode = imgOrVid.SelectSingleNode(string.Format("{0}/{1}", ImageVideoObjectPropertiesNode, ImageVideoObjectIdNode));
                if (resourceIdNode != null)
                {
                    resourceIdNode.InnerText = fileName;
                }
            } else 
            {
                AddOrUpdateImageVideoResourceNode(xmlDocument, imgOrVid, mediaEntity);

                var sourceNode = imgOrVid.SelectSingleNode(ImageVideoObjectSourceNode);
                if (sourceNode != null)
                {
                    var sourceUrlNode = sourceNode.SelectSingleNode(ImageVideoObjectUrlNode);
                    if (sourceUrlNode != null)
                    {
                        var extension = Path.GetExtension(fileName);

                        // The extension is appended only if the resource id lacks it, ignoring
                        // case. With file "photo.JPG", ResourceId "abc" gives "abc.JPG", and
                        // "abc.jpg" stays unchanged.
                        var id =
                            string.Equals(
                                extension,
                                Path.GetExtension(mediaEntity.ResourceId),
                                StringComparison.OrdinalIgnoreCase) ?
                                mediaEntity.ResourceId :
                                mediaEntity.ResourceId + extension;

                        sourceUrlNode.InnerText = id;
                    }
                }
            }
        }

        /// <summary>
        /// A local sound gets its id and url set to the file name, its resource attribute set to
        /// the text "null", and each matching playTrack id set to the file name. A remote one takes
        /// its resource id as id, the file name as url and the full URL as resource. The track must
        /// have a resource attribute, or this throws.
        /// </summary>
        private void UpdateSoundNodeToBePezCompatible(XmlNode sound, UploadMediaEntity mediaEntity, XmlNodeList pathTracks)
        {
            var fileName = GetFileNameFromUrl(mediaEntity.Url);
            if (fileName == null)
            {
                return;
            }

            // if the resource we are using is local, then there is no such media on the server, so we should actually change the resource node to point to the sound and update the url
            if (IsLocalUrl(mediaEntity.Url))
            {
                UpdateSoundObjectProperties(sound, fileName, fileName);

                sound.Attributes[AudioObjectResourceAttribute].Value = "null";
                foreach (var pathTrack in pathTracks)
                {
                    ((XmlNode) pathTrack).Attributes[PathPlayTrackObjectIdAttribute].Value = fileName;
                }
            }
            else
            {
                UpdateSoundObjectProperties(sound, mediaEntity.ResourceId, fileName);
                sound.Attributes[AudioObjectResourceAttribute].Value = mediaEntity.Url;
            }

            // updating our reference too, as we use the objectId to update the path's playtrack nodes
            // (normally the objectId and resourceId are the same, but in case something went wrong during loading the lorvino xml this gets tricky, so we make sure that this happens)
            mediaEntity.ResourceId = fileName;
        }

        private string GetFileNameFromUrl(string url) {
            var index = url.LastIndexOf('/');
            return index > 0 && index < url.Length ? url.Substring(index + 1) : null;
        }

        /// <summary>
        /// A plain substring test against the host used by GetPezObjectUrl, so every URL built
        /// there counts as local. A null URL throws.
        /// </summary>
        public virtual bool IsLocalUrl(string mediaUrl)
        {
            return mediaUrl.Contains("local.assets.example");
        }

        /// <summary>
        /// Each media entity is keyed by its new URL, and the first one seen for a URL wins, so
        /// shared media appear once in the result. The sync element's oid, title and hash are read,
        /// and then its children and attributes are removed while the element itself remains. When
        /// sync gives no hash, the root hash is used.
        /// </summary>
        public ConvertFromPezCompatibleResult ConvertFromPezCompatibleXml(string lorvinoXmlContent)
        {
            // in this method we need to update the media nodes so the canvas and the lorvino clients will be able load them properly
            // this requires some guessing going on (trying to figure out we are dealing with a lorvino clients originated media (online/local))
            var xmlDocument = new XmlDocument { XmlResolver = null };
            xmlDocument.LoadNormalizedXmlContent(lorvinoXmlContent);

            var mediaLookup = new Dictionary<string, PezMediaEntity>();

            var imageAndVideoNodes = xmlDocument.SelectNodes(ImageVideoObjectXPath);
            foreach (XmlNode imgOrVid in imageAndVideoNodes)
            {
                var mediaEntity = ConvertPezImageOrVideoNodeToBeCompatible(imgOrVid);
                if (mediaEntity != null && !mediaLookup.ContainsKey(mediaEntity.Url))
                {
                    // not doing anything else here as the corresponding source / media nodes are already contain the proper data
                    // this step gives back a reference on the mediaEntity we create here
                    mediaLookup[mediaEntity.Url] = mediaEntity;
                }
            }

            var soundNodes = xmlDocument.SelectNodes(AudioObjectXPath);
            foreach (XmlNode sound in soundNodes)
            {
                var mediaEntity = ConvertPezSoundNodeToBeCompatible(sound);
                if (mediaEntity != null && !mediaLookup.ContainsKey(mediaEntity.Url))
                {
                    mediaLookup[mediaEntity.Url] = mediaEntity;
                }
            }

            var styleNode = xmlDocument.SelectSingleNode(CssStyleXPath);
            var logo = ConvertPezLogoNodeToBeCompatible(styleNode);
            if (logo != null && !mediaLookup.ContainsKey(logo.Url))
            {
                mediaLookup[logo.Url] = logo;
            }

            // These stay empty strings when the sync element or its children are missing.
            var oid = string.Empty;
            var title = string.Empty;

            var previousHash = string.Empty;
            var syncNode = xmlDocument.SelectSingleNode(SyncObjectXPath);
            if (syncNode != null)
            {
                var oidNode = syncNode.SelectSingleNode(SyncObjectOidNode);
                if (oidNode != null)
                {
                    oid = oidNode.InnerText;
                }

                var titleNode = syncNode.SelectSingleNode(SyncObjectTitleNode);
                if (titleNode != null)
                {
                    title = titleNode.InnerText;
                }

                var hashNode = syncNode.SelectSingleNode(SyncObjectHashNode);
                if (hashNode != null)
                {
                    previousHash = hashNode.InnerText;
                }

                syncNode.RemoveAll();
            }

            if (string.IsNullOrEmpty(previousHash))
            {
                var hashNode = xmlDocument.SelectSingleNode(HashXPath);
                if (hashNode != null)
                {
                    previousHash = hashNode.InnerText;
                }
            }

            var lorvinoXml = GenerateXml(xmlDocument);
            return new ConvertFromPezCompatibleResult(lorvinoXml, mediaLookup.Values.ToArray())
            {
                Oid = Oid.Create(oid),
                Title = title,
                Hash = previousHash
            };
        }

        /// <summary>
        /// The new hash is built from the descriptor's current hash and stored on the descriptor
        /// before the XML is parsed, so a parse failure still leaves the descriptor changed. The
        /// document must contain the root hash node, or the assignment below throws.
        /// </summary>
        public string UpdateLorvinoXmlWithNewHash(LorvinoDescriptor lorvinoDescriptor, string lorvinoXmlContent)
        {
            var previousLorvinoHash = lorvinoDescriptor.Hash;

            var hash = keyGenerator.GenerateNewLorvinoHash(new[] { previousLorvinoHash });
            lorvinoDescriptor.Hash = hash;

            var xmlDocument = new XmlDocument { XmlResolver = null };
            xmlDocument.LoadNormalizedXmlContent(lorvinoXmlContent);

            var hashNode = xmlDocument.SelectSingleNode(HashXPath);
            hashNode.InnerText = hash;

            return GenerateXml(xmlDocument);
        }

        private PezMediaEntity ConvertPezImageOrVideoNodeToBeCompatible(XmlNode imgOrVid)
        {
            // we are converting a PEZ node to a valid online/local lorvino client media object
            // that can be done in the following ways:
            // for online media: leave it as it is
            // for local media: point the resource/url and source/url tags at the local media url and provide a suffix as resourceId

            // this is actually a file name
            var resourceUrl = GetImageOrVideoResourceUrl(imgOrVid);
            var objectUrl = GetPezObjectUrl(resourceUrl);
            var mediaEntity = mediaManager.CreateMediaEntity(objectUrl).ToPezMediaEntity();
            if (mediaEntity != null)
            {
                var extension = GetExtension(objectUrl);
                // The extension comes from the object URL. A source text "holiday" with
                // resource/url "pic.png" gives OriginalFileName "holiday.png", and "Holiday.PNG"
                // is kept because the comparison ignores case. A null name from the helper makes
                // EndsWith throw.
                var originalFileName = TryGetImageOrVideoResourceIdFromPezXml(imgOrVid);
                mediaEntity.OriginalFileName = originalFileName.EndsWith(extension, StringComparison.OrdinalIgnoreCase)
                ? originalFileName
                : originalFileName + extension;

                // Only non-absolute resource values, such as bare file names, are kept as the
                // alternate original name.
                if (!Uri.IsWellFormedUriString(resourceUrl, UriKind.Absolute))
                {
                    mediaEntity.OriginalFileNameAlternate = resourceUrl;
                }

                var sourceNode = imgOrVid.SelectSingleNode(ImageVideoObjectSourceNode);
                if (sourceNode != null)
                {
                    var sourceUrlNode = sourceNode.SelectSingleNode(ImageVideoObjectUrlNode);
                    if (sourceUrlNode != null)
                    {
                        sourceUrlNode.InnerText = mediaEntity.Url;
                    }
                }

                var resourceUrlNode = imgOrVid.SelectSingleNode(string.Format("{0}/{1}", ImageVideoObjectPropertiesNode, ImageVideoObjectUrlNode));
                if (resourceUrlNode != null)
                {
                    resourceUrlNode.InnerText = mediaEntity.Url;
                }
            }

            return mediaEntity;
        }

        /// <summary>
        /// An empty or "null" resource attribute falls back to the url attribute and sets resource
        /// to "null". A relative name then moves into OriginalFileName while url takes the local
        /// URL. An absolute URL is kept, resource is set to "null", and the original name is its
        /// last path segment.
        /// </summary>
        private PezMediaEntity ConvertPezSoundNodeToBeCompatible(XmlNode sound)
        {
            var resourceUrl = sound.Attributes[AudioObjectResourceAttribute].Value;
            if (string.IsNullOrEmpty(resourceUrl) || resourceUrl == "null")
            {
                resourceUrl = sound.Attributes[AudioObjectUrlAttribute].Value;
                sound.Attributes[AudioObjectResourceAttribute].Value = "null";
            }

            var objectUrl = GetPezObjectUrl(resourceUrl);
            var mediaEntity = mediaManager.CreateMediaEntity(objectUrl).ToPezMediaEntity();
            if (mediaEntity != null)
            {

                if (objectUrl != resourceUrl)
                {
                    sound.Attributes[AudioObjectUrlAttribute].Value = objectUrl;
                    mediaEntity.OriginalFileName = resourceUrl;
                }
                else
                {
                    sound.Attributes[AudioObjectUrlAttribute].Value = objectUrl;
                    sound.Attributes[AudioObjectResourceAttribute].Value = "null";
                    mediaEntity.OriginalFileName = GetFileNameFromUrl(resourceUrl);
                }
                
            }

            return mediaEntity;
        }

        /// <summary>
        /// Only a relative logo URL yields an entity: it is swapped for its local URL in the CSS
        /// text. An absolute logo URL, a missing style node or no logo gives null.
        /// </summary>
        private PezMediaEntity ConvertPezLogoNodeToBeCompatible(XmlNode style)
        {
            if (style == null)
            {
                return null;
            }

            var logoUrl = LogoCssHelper.GetLogoUrl(style.InnerText);
            if (!string.IsNullOrWhiteSpace(logoUrl))
            {
                var objectUrl = GetPezObjectUrl(logoUrl);
                var mediaEntity = mediaManager.CreateMediaEntity(objectUrl).ToPezMediaEntity();
                if (mediaEntity != null && objectUrl != logoUrl)
                {
                    style.InnerText = style.InnerText.Replace(logoUrl, objectUrl);
                    mediaEntity.OriginalFileName = logoUrl;

                    return mediaEntity;
                }
            }

            return null;
        }

        private string GetPezObjectUrl(string url)
        {
            if (url != null && !url.StartsWith("http"))
            {
                var extension = GetExtension(url);
                var alias = hashProvider.CalculateHash(url);

                return string.Format("http://{0}/{1}{2}", "local.assets.example", alias, extension);
            }

            return url;
        }

        /// <summary>
        /// Returns the text from the last dot, so "dir/c.png" gives ".png". No dot, or a dot only
        /// at index 0, gives an empty string.
        /// </summary>
        private string GetExtension(string url)
        {
            var index = url.LastIndexOf('.');
            return index > 0 && index < url.Length ? url.Substring(index) : "";
        }
    }
}
