/*
 * Handles two fixed interop URLs that the embedded editor posts JSON arrays of media URLs to. The
 * copy request caches each recognised media entity for the current Lid on a background task and
 * replies at once with an empty response. The paste request answers with the cached file path and
 * size of each pasted medium whose file name the current Lid does not already have. Both read
 * LorvinoDescriptor, so a descriptor must be set first. Exceptions on the synchronous path are
 * logged and turned into an empty response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using Lorvino.Desktop.Utils.Cef.RequestHandling.Models;
using Xilium.CefGlue;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
    public class FlashClipboardProcessor : BaseResourceLoaderWithUrlMapping, IFlashClipboardProcessor
    {
        private readonly ISerializationHelper serializationHelper;
        private readonly IStructuredLogging structuredLogging;
        private readonly IMediaManager mediaManager;
        private readonly IFileManager fileManager;
        private readonly IMediaStore mediaStore;

        public FlashClipboardProcessor(ICefRequestResponseFactory cefRequestResponseFactory, 
            ISerializationHelper serializationHelper,
            IStructuredLogging structuredLogging,
            IMediaManager mediaManager, 
            IFileManager fileManager, 
            IMediaStore mediaStore) 
            : base(cefRequestResponseFactory)
        {
            this.serializationHelper = serializationHelper;
            this.structuredLogging = structuredLogging;
            this.mediaManager = mediaManager;
            this.fileManager = fileManager;
            this.mediaStore = mediaStore;
        }

        protected override UrlMappingBase[] CreateOrderedUrlMappings()
        {
            return new UrlMappingBase[]
            {
                new ExactUrlActionMapping("https://interop_service/clipboard_stage/", ProcessCopyRequest),
                new ExactUrlActionMapping("https://interop_service/clipboard_refs/", ProcessPasteRequest)
            };
        }
        
        /// <summary>
        /// Returns null, not an empty response, when the body deserialises to null.
        /// </summary>
        private CefRequestResponse ProcessCopyRequest(CefRequest request)
        {
            try
            {
                var requestData = GetPostDataContentAsString(request.PostData);
                var mediaUrls = serializationHelper.Deserialize<List<string>>(requestData);
                if (mediaUrls == null)
                {
                    return null;
                }
                
                // The reply does not wait for caching; the try block covers only the synchronous
                // part, and the Lid is read when the task runs, not when the request arrived.
                Task.Run(() =>
                {
                    var mediaEntities = mediaUrls
                        .Select(mediaUrl => mediaManager.CreateMediaEntity(mediaUrl))
                        .Where(mediaEntity => mediaEntity != null && !string.IsNullOrEmpty(mediaEntity.FileName))
                        .ToList();

                    foreach (var mediaEntity in mediaEntities)
                    {
                        mediaStore.CacheMediaEntity(mediaEntity, LorvinoDescriptor.Lid);
                    }
                });

                return GetEmptyResponse();
            }
            catch (Exception e)
            {
                structuredLogging.LogException(e);
            }
            
            return GetEmptyResponse();
        }
        
        /// <summary>
        /// Returns null when the body or the Lid's file-name list is null.
        /// </summary>
        private CefRequestResponse ProcessPasteRequest(CefRequest request)
        {
            try
            {
                var requestData = GetPostDataContentAsString(request.PostData);
                var mediaUrls = serializationHelper.Deserialize<List<string>>(requestData);
                if (mediaUrls == null)
                {
                    return null;
                }
                
                var currentMediaFiles = mediaStore.GetMediaFileNames(LorvinoDescriptor.Lid);
                if (currentMediaFiles == null)
                {
                    return null; 
                }
                
                // Returns only media the current Lid does not already have, each with the path of
                // its cached copy and its size; a URL that is not media is passed over.
                var clipboardResponse = mediaUrls
                    .Select(mediaUrl => mediaManager.CreateMediaEntity(mediaUrl))
                    .Where(mediaEntity => mediaEntity != null)
                    .Select(mediaEntity => new { mediaEntity, cachedFile = mediaStore.GetCachedFilePath(mediaEntity) })
                    .Where(d => !currentMediaFiles.Contains(d.mediaEntity.FileName))
                    .Select(d => new ClipboardResponse
                    {
                        Path = d.cachedFile,
                        Size = fileManager.GetFileSize(d.cachedFile)
                    });
                
                return serializationHelper.Serialize(clipboardResponse).ToResponse();
            }
            catch (Exception e)
            {
                structuredLogging.LogException(e);
            }
            
            return GetEmptyResponse();
        }
    }
}
