/*
 * Builds a portable export through a fixed list of steps. The first step converts FLV-based videos
 * to MP4 and turns the document XML into a portable-compatible form; the inherited steps then add
 * the XML, JSON, assets and archive. For editable documents the conversion saves the updated XML
 * and, for non-local ones, queues a priority sync; for other documents it records the converted
 * video paths in filesToCleanUp. The converted XML is passed on through State.ConvertedLorvinoXml,
 * which the HTML5 rename step rewrites on disk, and the last step deletes the recorded files.
 */
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Desktop.Utils.IO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models.Pdom;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.IO;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Common.Interfaces.Platform;
using Lorvino.Desktop.Interfaces;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Text.RegularExpressions;
using TaskExtensions = JalleRio.Windows.Common.Utils.TaskExtensions;

namespace Lorvino.Desktop.Utils.IO
{
	public class CorePortableFileCreator : PortableFileCreator
	{
		/// <summary>
		/// Product name that the ProductName override returns.
		/// </summary>
		private const string CORE_PORTABLE_PRODUCT_NAME = "Lorvino Desktop Windows";

		/// <summary>
		/// Group 1 captures the URL up to, but not including, the .f4v extension, and optional
		/// whitespace is allowed around the attribute, the equals sign and the tags.
		/// </summary>
		private const string F4V_ASSET_REGEX = "<onlineAssetUrl>(?:\\s*)<string(?:\\s+)value(?:\\s*)=(?:\\s*)\\\"([^\"]*)\\.f4v\\\"(?:\\s*)\\/>(?:\\s*)<\\/onlineAssetUrl>";

		/// <summary>
		/// $1 puts back the captured URL stem, so value="videos/clip.f4v" becomes
		/// value="videos/clip.mp4", and any whitespace the pattern allowed is dropped from the
		/// output.
		/// </summary>
		private const string F4V_MP4_REPLACEMENT = "<onlineAssetUrl><string value=\"$1.mp4\"/></onlineAssetUrl>";

		private readonly ICoreFlvConverter flvConverter;

		private readonly ILorvinoStore lorvinoStore;

		private readonly ICoreLorvinoXmlProcessor lorvinoXmlProcessor;

		private readonly ISyncManager syncManager;

		private readonly IPdomServiceProvider pdomServiceProvider;

		private readonly IFileManager fileManager;

		private readonly IMediaStore mediaStore;

		/// <summary>
		/// Converted MP4 files that the stored document does not keep; filled during conversion for
		/// documents without edit rights and emptied by CleanupTemporaryFiles.
		/// </summary>
		private readonly List<string> filesToCleanUp = new List<string>();

		public override string ProductName
		{
			get
			{
				return CORE_PORTABLE_PRODUCT_NAME;
			}
		}

		public CorePortableFileCreator(ILocalResourceManager localResourceManager, IFileManager fileManager, ISevenZipManager sevenZipManager, ILorvinoStore lorvinoStore, IMediaManager mediaManager, IMediaStore mediaStore, ISerializationHelper serializationHelper, IUserStoragePathProvider userStoragePathProvider, IThumbnailExtractor thumbnailExtractor, IConnectionHealthChecker connectionHealthChecker, IFontHelper fontHelper, IEnvironmentInfoProvider environmentInfoProvider, IPortableUtility portableUtility, IPdomServiceProvider pdomServiceProvider, ICoreFlvConverter flvConverter, ICoreLorvinoXmlProcessor lorvinoXmlProcessor, ISyncManager syncManager)
			: base(localResourceManager, fileManager, sevenZipManager, mediaManager, mediaStore, serializationHelper, userStoragePathProvider, thumbnailExtractor, fontHelper, environmentInfoProvider, portableUtility)
		{
			this.lorvinoStore = lorvinoStore;
			this.flvConverter = flvConverter;
			this.lorvinoXmlProcessor = lorvinoXmlProcessor;
			this.syncManager = syncManager;
			this.pdomServiceProvider = pdomServiceProvider;
			this.fileManager = fileManager;
			this.mediaStore = mediaStore;
		}

		/// <summary>
		/// Each tuple is the overall progress fraction reached when that step finishes, so the
		/// fractions must rise and end at 1.0. Conversion must run first because later steps read
		/// State.ConvertedLorvinoXml, and cleanup must run last so temporary videos are still on
		/// disk while assets are copied.
		/// </summary>
		public override List<(double, Func<IObserver<double>, Task>)> GetPortableCreationSteps()
		{
			return new List<(double, Func<IObserver<double>, Task>)>
			{
				(0.5, ConvertFlvsAndLorvinoXmlToPortableCompatibleFormatAsync),
				(0.59, AddLorvinoXmlAsync),
				(0.6, AddLorvinoJsonAsync),
				(0.9, AddAssetsAsync),
				(0.91, RenameF4VVideosForMacPortable),
				(0.99, CreateArchiveAsync),
				(1.0, CleanupTemporaryFiles)
			};
		}

		/// <summary>
		/// Runs the video conversion, then passes the resulting XML to the Pdom service. A
		/// conversion error aborts the whole creation with PdomConversionError, so
		/// State.ConvertedLorvinoXml is set only on success.
		/// </summary>
		public async Task ConvertFlvsAndLorvinoXmlToPortableCompatibleFormatAsync(IObserver<double> progress)
		{
			string lorvinoXmlProcessed = await ConvertFlvsAndUpdateXmlIfNeededAsync(progress);
			ConvertedXmlResult convertedXmlResult = await pdomServiceProvider.ConvertXmlAsync(lorvinoXmlProcessed);
			if (convertedXmlResult.IsPdomConversionError)
			{
				throw new PortableFileCreationException(PortableCreationResultKind.PdomConversionError, "cannot convert lorvino xml", null);
			}
			State.ConvertedLorvinoXml = convertedXmlResult.Xml;
		}

		public virtual async Task<string> ConvertFlvsAndUpdateXmlIfNeededAsync(IObserver<double> progress)
		{
			LorvinoDescriptor lorvinoDescriptor = State.CreationArgs.LorvinoDescriptor;
			string lorvinoXmlContent = await lorvinoStore.GetLorvinoXmlContent(lorvinoDescriptor.Lid);
			// Each reported value is scaled by 0.9, so converter progress of 0.5 is passed on as
			// 0.45 and converter completion as 0.9.
			Dictionary<string, JalleRio.Windows.Common.Models.UploadMediaEntity> convertedVideos = await flvConverter.ConvertAllToMp4Async(lorvinoDescriptor, lorvinoXmlContent, State.CreationArgs.CancellationToken, Observer.Create(delegate(double d)
			{
				progress.OnNext(d * 0.9);
			}));
			// With no converted videos, the XML is returned exactly as read from the store, and
			// nothing is saved or scheduled.
			if (convertedVideos.Count > 0)
			{
				lorvinoXmlContent = lorvinoXmlProcessor.UpdateMediaProperties(lorvinoXmlContent, convertedVideos);
				// Editable documents keep the converted media: the XML gets a new hash and is
				// saved, and documents that are not local are queued for priority sync.
				if (lorvinoDescriptor.CanEdit)
				{
					lorvinoXmlContent = lorvinoXmlProcessor.UpdateLorvinoXmlWithNewHash(lorvinoDescriptor, lorvinoXmlContent);
					await lorvinoStore.SaveLorvinoXmlAsync(lorvinoDescriptor.Lid, lorvinoXmlContent, null);
					if (!lorvinoDescriptor.IsLocal())
					{
						await syncManager.AddPrioritySynchronizationAsync(lorvinoDescriptor);
					}
				}
				else
				{
					// For documents without edit rights the XML changes only in memory, so the
					// converted files' paths are resolved now and deleted by CleanupTemporaryFiles
					// after the assets are copied.
					IEnumerable<string> convertedVideosPaths = convertedVideos.Values.Select((JalleRio.Windows.Common.Models.UploadMediaEntity mediaEntity) => mediaStore.GetMediaEntityFilePath(lorvinoDescriptor.Lid, mediaEntity, null));
					filesToCleanUp.AddRange(convertedVideosPaths);
				}
			}
			return lorvinoXmlContent;
		}

		/// <summary>
		/// Applies only to the HTML5 target. It rewrites .f4v asset URLs in the exported
		/// lorvino.xml and renames the .f4v videos and their .f4v.jpg previews in the videos folder
		/// to .mp4.
		/// </summary>
		public Task RenameF4VVideosForMacPortable(IObserver<double> progress)
		{
			if (State.CreationArgs.CurrentPortableTargetType != PortableTargetType.HTML5)
			{
				return TaskExtensions.CompletedTask;
			}
			string exportPath = Path.Combine(State.ContentFolder, "Portable Lorvino\\Lorvino.portable-v401");
			string lorvinoXmlPath = Path.Combine(exportPath, "lorvino.xml");
			// Rewrites only .f4v URLs inside onlineAssetUrl elements to .mp4. The group stops at
			// the value's closing quote, so each element on a line is matched on its own.
			string renamedLorvinoXmlContent = Regex.Replace(State.ConvertedLorvinoXml, F4V_ASSET_REGEX, F4V_MP4_REPLACEMENT);
			// Equal strings mean no onlineAssetUrl held an .f4v URL, so neither the XML file nor
			// the videos are touched.
			if (State.ConvertedLorvinoXml == renamedLorvinoXmlContent)
			{
				return TaskExtensions.CompletedTask;
			}
			// Only the file on disk gets the renamed content; State.ConvertedLorvinoXml still
			// holds the .f4v URLs.
			fileManager.WriteTextFile(lorvinoXmlPath, renamedLorvinoXmlContent);
			string videoFolder = Path.Combine(exportPath, "videos");
			string[] files = fileManager.GetFiles(videoFolder, "*.f4v");
			foreach (string file in files)
			{
				// ChangeExtension turns clip.f4v into clip.mp4 in the same folder.
				string newName = Path.ChangeExtension(file, ".mp4");
				fileManager.MoveFile(file, newName);
			}
			string origPreviewExtension = ".f4v.jpg";
			string newPreviewExtension = ".mp4.jpg";
			files = fileManager.GetFiles(videoFolder, "*" + origPreviewExtension);
			foreach (string previewFile in files)
			{
				// Previews have a double extension, which ChangeExtension would only partly
				// replace. Cutting off the 8 characters of ".f4v.jpg" turns clip.f4v.jpg into
				// clip, which then becomes clip.mp4.jpg.
				string oldPreviewName = previewFile.Substring(0, previewFile.Length - origPreviewExtension.Length);
				string newPreviewName = oldPreviewName + newPreviewExtension;
				fileManager.MoveFile(previewFile, newPreviewName);
			}
			return TaskExtensions.CompletedTask;
		}

		/// <summary>
		/// Deletes every path recorded during conversion, then clears the list so a reused instance
		/// does not try to delete them again.
		/// </summary>
		public Task CleanupTemporaryFiles(IObserver<double> progress)
		{
			foreach (string tempFile in filesToCleanUp)
			{
				fileManager.DeleteFile(tempFile);
			}
			filesToCleanUp.Clear();
			return TaskExtensions.CompletedTask;
		}
	}
}
