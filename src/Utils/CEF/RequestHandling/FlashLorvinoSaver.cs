/*
 * Serves the editor's save-related HTTP requests inside the embedded browser, turning posted form
 * data into local document storage, preview thumbnails, title renames and save-state signals. The
 * base loader matches each request URL against the mapping table from CreateOrderedUrlMappings and
 * calls the paired handler, which returns the response sent back to the page. Document saves go
 * one of two ways: with co-editing online, the XML is uploaded first and stored locally only if
 * the server accepts it; otherwise it is stored locally with a version one above OnlineVersion and
 * may be queued for sync. All handlers share the LorvinoDescriptor set on the base loader and
 * report progress through its LorvinoState.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Utils;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using Xilium.CefGlue;
using Lorvino.Desktop.Interfaces.Lorvino;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
	// ReSharper disable once RedundantExtendsListEntry - Public interface must remain
	public class FlashLorvinoSaver : BaseResourceLoaderWithUrlMapping, IFlashLorvinoSaver
	{
		private readonly ILorvinoDescriptorFilter lorvinoDescriptorFilter;
		private readonly ICoreLorvinoXmlProcessor lorvinoXmlProcessor;
		private readonly ICoreLorvinoStore lorvinoStore;
		private readonly IThumbnailImageCache thumbnailImageCache;
		private readonly ISyncManager syncManager;
		private readonly IConnectionHealthChecker connectionHealthChecker;
		private readonly ILorvinoDescriptorSyncManager lorvinoDescriptorSyncManager;
		private readonly ILorvinoXmlService lorvinoXmlService;
		private readonly IPreviewUploaderService previewUploaderService;
		

		public FlashLorvinoSaver(
			ICefRequestResponseFactory cefRequestResponseFactory,
			ILorvinoDescriptorFilter lorvinoDescriptorFilter,
			ICoreLorvinoXmlProcessor lorvinoXmlProcessor,
			ICoreLorvinoStore lorvinoStore,
			IThumbnailImageCache thumbnailImageCache,
			ISyncManager syncManager,
			IConnectionHealthChecker connectionHealthChecker,
			ILorvinoDescriptorSyncManager lorvinoDescriptorSyncManager,
			ILorvinoXmlService lorvinoXmlService,
			IPreviewUploaderService previewUploaderService) : base(
			cefRequestResponseFactory)
		{
			this.lorvinoDescriptorFilter = lorvinoDescriptorFilter;
			this.lorvinoXmlProcessor = lorvinoXmlProcessor;
			this.lorvinoStore = lorvinoStore;
			this.thumbnailImageCache = thumbnailImageCache;
			this.syncManager = syncManager;
			this.connectionHealthChecker = connectionHealthChecker;
			this.lorvinoDescriptorSyncManager = lorvinoDescriptorSyncManager;
			this.lorvinoXmlService = lorvinoXmlService;
			this.previewUploaderService = previewUploaderService;
		}

		/// <summary>
		/// The two regex entries go to async handlers that also receive the matched groups; the
		/// three exact-URL entries go to synchronous handlers.
		/// </summary>
		protected override UrlMappingBase[] CreateOrderedUrlMappings()
		{
			return new UrlMappingBase[]
			{
				new RegexUrlTaskMapping(AppGeneratedRequestUrls.PresentationServiceUrlRegex,
					ProcessSaveZuiLorvinoRequestAsync),
				new RegexUrlTaskMapping(AppGeneratedRequestUrls.PreviewSaveUrlRegex,
					ProcessSavePreviewRequestAsync),
				new ExactUrlActionMapping("https://presentations.example/api/presentations/edit/",
					SaveLorvinoTitle),
				new ExactUrlActionMapping("https://interop_service/saving_lorvino_before_closing/",
					HandleSavingLorvinoBeforeClosing),
				new ExactUrlActionMapping("https://interop_service/lorvino_save_needed/",
					HandleSaveNeeded)
			};
		}

		private CefRequestResponse HandleSaveNeeded(CefRequest request)
		{
			var formData = GetFormData(request.PostData);
			var saveNeededValue = GetValueOrDefault(formData, "saveNeeded");

			// The comparison ignores case, so "True" or "TRUE" also mark the document dirty; any
			// other value leaves the state unchanged, and the page gets an empty JSON reply either
			// way.
			if (!string.IsNullOrEmpty(saveNeededValue) && saveNeededValue.ToLower() == "true")
			{
				LorvinoDescriptor.LorvinoState.SignalSaveStateChange(LorvinoSaveState.Dirty);
			}

			return GetEmptyJsonResponse();
		}

		private CefRequestResponse HandleSavingLorvinoBeforeClosing(CefRequest request)
		{
			var formData = GetFormData(request.PostData);

			var resultKey = GetValueOrDefault(formData, "result");
			// A missing or unknown result key gets a plain empty response rather than JSON, and
			// the save state is left alone.
			if (string.IsNullOrEmpty(resultKey))
			{
				return GetEmptyResponse();
			}

			if (!SaveLorvinoBeforeClosingResultMapping.ContainsKey(resultKey.ToLower()))
			{
				return GetEmptyResponse();
			}

			var mappedValue = SaveLorvinoBeforeClosingResultMapping[resultKey.ToLower()];
			// "cancelled" and "failed" are recognized but change nothing; only "completed" marks
			// the document as saved.
			if (mappedValue == SaveLorvinoBeforeClosingResult.Completed)
			{
				LorvinoDescriptor.LorvinoState.SignalSaveStateChange(LorvinoSaveState.Saved);
			}

			return GetEmptyJsonResponse();
		}

		private CefRequestResponse SaveLorvinoTitle(CefRequest request)
		{
			var formData = GetFormData(request.PostData);
			// Only title edits are handled; a post for any other field is answered empty without
			// touching the descriptor.
			if (formData.Count == 0 || formData["field"] != "title")
			{
				return GetEmptyResponse();
			}

			var title = formData["value"];
			var lid = Lid.Create(formData["id"]);

			if (string.IsNullOrEmpty(title) || !lid.IsValid())
			{
				return GetEmptyResponse();
			}

			var lorvinoDescriptor = lorvinoDescriptorFilter.GetLorvinoDescriptorByLid(lid);
			if (lorvinoDescriptor == null)
			{
				return GetEmptyResponse();
			}

			// The descriptor is only written when the title really changes, so resending the same
			// title neither flags a rename nor contacts the server.
			if (lorvinoDescriptor.Title != title)
			{
				lorvinoDescriptor.Title = title;

				// A valid Oid means the document has a remote copy, so the rename is flagged and
				// pushed; the returned task is not awaited, so the "OK" reply does not depend on
				// the remote result.
				if (lorvinoDescriptor.Oid.IsValid())
				{
					lorvinoDescriptor.IsRenamed = true;
					lorvinoDescriptorSyncManager.RenameRemoteLorvinoAsync(lorvinoDescriptor);
				}
			}

			return "OK".ToResponse();
		}

		private async Task<CefRequestResponse> ProcessSavePreviewRequestAsync(CefRequest request,
			string[] matchedGroups)
		{
			var postDataContent = GetPostDataContent(request.PostData);

			// With co-editing online the raw post body is uploaded under the remote Oid; otherwise
			// it is cached locally under the Lid. In both cases the largest single preview is then
			// saved locally.
			if (LorvinoDescriptor.LorvinoState.IsCoeditEnabledAndOnline)
			{
				await previewUploaderService.UploadAsync(LorvinoDescriptor.Oid, postDataContent, CancellationToken.None);
			}
			else
			{
				await thumbnailImageCache.SaveThumbnailsPostDataAsync(LorvinoDescriptor.Lid, postDataContent);
			}

			await SaveHighestResolutionPreview(request, LorvinoDescriptor);

			return GetEmptyJsonResponse();
		}

		private async Task SaveHighestResolutionPreview(CefRequest request, LorvinoDescriptor lorvinoDescriptor)
		{
			var formData = GetFormData(request.PostData);
			// Every non-empty form value whose key starts with "data" is tried longest first. For
			// example, if data0 is 400 characters and data1 is 1200, data1 is decoded first, and
			// data0 is tried only if the cache returns a null URI for data1.
			var data = formData.AllKeys
				.Where(p => p?.StartsWith("data") == true)
				.Select(p => formData[p])
				.Where(p => !string.IsNullOrEmpty(p))
				.OrderByDescending(p => p.Length);

			foreach (var dataValue in data)
			{
				var previewByteData = System.Convert.FromBase64String(dataValue);

				var uploadedUri = await thumbnailImageCache.SavePreviewThumbnailAsync(lorvinoDescriptor.Lid, previewByteData);
				// A non-null URI means the cache accepted this preview, so smaller ones are not
				// saved.
				if (uploadedUri != null)
				{
					break;
				}
			}
		}

		private async Task<CefRequestResponse> ProcessSaveZuiLorvinoRequestAsync(CefRequest request,
			string[] matchedGroups)
		{
			var formData = GetFormData(request.PostData);

			var lorvinoXmlBase64 = formData["b64_zipped_xml_content"];
			// Without XML content nothing is saved and the page gets an empty JSON reply.
			// LorvinoDescriptor is dereferenced without a null check, so it must be set before a
			// save request arrives.
			if (!string.IsNullOrWhiteSpace(lorvinoXmlBase64))
			{
				return LorvinoDescriptor.LorvinoState.IsCoeditEnabledAndOnline
					? await SaveLorvinoXmlOnlineAsync(lorvinoXmlBase64)
					: await SaveLorvinoXmlOfflineAsync(lorvinoXmlBase64);
			}

			return GetEmptyJsonResponse();
		}

		private async Task<CefRequestResponse> SaveLorvinoXmlOnlineAsync(string lorvinoXmlBase64)
		{
			ServiceRequestResult<XmlUploadResult> uploadResult =
				await lorvinoXmlService.UploadLorvinoXmlAsync(LorvinoDescriptor.Oid, lorvinoXmlBase64);
			// The version comes from the server's upload result, so the local XML and descriptor
			// match what the server stored. If the upload fails, nothing local changes.
			if (uploadResult.IsValidResult())
			{
				var newVersion = uploadResult.Content.Version;
				var lorvinoXml = lorvinoXmlProcessor.CreateLorvinoXml(lorvinoXmlBase64, uploadResult.Content.Version);

				// Hash is updated only after the XML is stored, and it is set before the
				// descriptor is written so the stored metadata carries the new hash. Saved is
				// signaled last, after everything is persisted.
				var saveSpzSuccessful = await lorvinoStore.SaveLorvinoXmlAsync(LorvinoDescriptor.Lid, lorvinoXml.Xml);
				if (saveSpzSuccessful)
				{
					LorvinoDescriptor.Hash = lorvinoXml.Hash;
					LorvinoDescriptor.LorvinoState.SaveNeededByCollabCommand = false;
					await lorvinoStore.SaveLorvinoDescriptorAfterUploadAsync(LorvinoDescriptor, newVersion, lorvinoXml.Hash);
					LorvinoDescriptor.LastModifiedAt = DateTimeExtensions.NowBudapestLocalTime();

					LorvinoDescriptor.LorvinoState.SignalSaveStateChange(LorvinoSaveState.Saved);
				}
			}

			// The page receives the server's reply text as it is, even when the local save failed,
			// and an empty JSON object if that text is null.
			return uploadResult.ContentAsString?.ToResponse() ?? GetEmptyJsonResponse();
		}

		private async Task<CefRequestResponse> SaveLorvinoXmlOfflineAsync(string lorvinoXmlBase64)
		{
			// Example: with OnlineVersion 7 the XML is built as version 8; success replies
			// {"status_code": 200, "version": 8}, and any failure replies with status 500 and
			// version 7 so the page keeps its old version.
			var oldVersion = LorvinoDescriptor.OnlineVersion;
			var newVersion = LorvinoDescriptor.OnlineVersion + 1;

			var lorvinoXml = lorvinoXmlProcessor.CreateLorvinoXml(lorvinoXmlBase64, newVersion);
			var saveSpzSuccessful = await lorvinoStore.SaveLorvinoXmlAsync(LorvinoDescriptor.Lid, lorvinoXml.Xml);
			if (saveSpzSuccessful)
			{
				LorvinoDescriptor.Hash = lorvinoXml.Hash;

				// If the XML was written but the descriptor was not, the reply is still a failure,
				// and SaveNeededByCollabCommand and the save state stay as they were.
				var saveMetadataSuccessful = await lorvinoStore.SaveLorvinoDescriptorAsync(LorvinoDescriptor);
				if (saveMetadataSuccessful)
				{
					LorvinoDescriptor.LorvinoState.SaveNeededByCollabCommand = false;

					// Priority sync is queued only for documents without co-editing while the
					// connection is up; otherwise the local save stands until a later sync.
					if (connectionHealthChecker.IsOnline && !LorvinoDescriptor.LorvinoState.IsCoeditEnabled)
					{
						await syncManager.AddPrioritySynchronizationAsync(LorvinoDescriptor);
					}

					LorvinoDescriptor.LastModifiedAt = DateTimeExtensions.NowBudapestLocalTime();
					LorvinoDescriptor.LorvinoState.SignalSaveStateChange(LorvinoSaveState.Saved);

					return GetSaveSuccessfulResponse(newVersion);
				}

				return GetSaveFailedResponse(oldVersion);
			}

			return GetSaveFailedResponse(oldVersion);
		}



		/// <summary>
		/// Keys are lowercase because incoming result values are lowercased before lookup.
		/// </summary>
		private static readonly Dictionary<string, SaveLorvinoBeforeClosingResult> SaveLorvinoBeforeClosingResultMapping =
			new Dictionary<string, SaveLorvinoBeforeClosingResult>
			{
				{"completed", SaveLorvinoBeforeClosingResult.Completed},
				{"cancelled", SaveLorvinoBeforeClosingResult.Cancelled},
				{"failed", SaveLorvinoBeforeClosingResult.Failed}
			};

		private static CefRequestResponse GetSaveSuccessfulResponse(uint newVersion)
		{
			return $"{{\"status_code\": {(int) HttpStatusCode.OK}, \"version\": {newVersion}}}".ToResponse();
		}

		private static CefRequestResponse GetSaveFailedResponse(uint oldVersion)
		{
			return $"{{\"status_code\": {(int) HttpStatusCode.InternalServerError}, \"version\": {oldVersion}}}".ToResponse();
		}
	}
}
