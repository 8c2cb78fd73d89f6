using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Reactive;
using System.Threading.Tasks;
using System.Xml;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Interfaces.IO;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using TaskExtensions = JalleRio.Windows.Common.Utils.TaskExtensions;

namespace JalleRio.Windows.Desktop.Utils.IO
{
    /// <summary>
    /// Makes a portable package of a presentation, to be shown with the offline player: its steps gather the
    /// content XML, a JSON of its details and its media in a temporary folder, then the player's files are added
    /// and the folder is packed into the archive.
    /// </summary>
    [InheritedExport]
    public abstract class PortableFileCreator
    {
        /// <summary>
        /// The folder of the package's content in the archive, as the players look for it.
        /// </summary>
        protected const string PortableContentFolderName = "Portable Lorvino\\Lorvino.portable-v401";

        private static readonly HashSet<string> VideoExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".flv", ".f4v", ".mp4" };

        private readonly ILocalResourceManager localResourceManager;
        private readonly IFileManager fileManager;
        private readonly ISevenZipManager sevenZipManager;
        private readonly IMediaStore mediaStore;
        private readonly ISerializationHelper serializationHelper;
        private readonly IUserStoragePathProvider userStoragePathProvider;
        private readonly IEnvironmentInfoProvider environmentInfoProvider;

        /// <summary>
        /// The media manager, thumbnail extractor, font helper and portable utility are taken for the products'
        /// creators.
        /// </summary>
        protected PortableFileCreator(ILocalResourceManager localResourceManager, IFileManager fileManager, ISevenZipManager sevenZipManager, IMediaManager mediaManager,
                                      IMediaStore mediaStore, ISerializationHelper serializationHelper, IUserStoragePathProvider userStoragePathProvider, IThumbnailExtractor thumbnailExtractor,
                                      IFontHelper fontHelper, IEnvironmentInfoProvider environmentInfoProvider, IPortableUtility portableUtility)
        {
            this.localResourceManager = localResourceManager;
            this.fileManager = fileManager;
            this.sevenZipManager = sevenZipManager;
            this.mediaStore = mediaStore;
            this.serializationHelper = serializationHelper;
            this.userStoragePathProvider = userStoragePathProvider;
            this.environmentInfoProvider = environmentInfoProvider;
        }

        /// <summary>
        /// The product named in the package's JSON.
        /// </summary>
        public abstract string ProductName { get; }

        /// <summary>
        /// The package being made; set for the run of the steps.
        /// </summary>
        protected PortableCreationState State { get; private set; }

        protected string PortableContentFolder => Path.Combine(State.ContentFolder, PortableContentFolderName);

        /// <summary>
        /// The steps in their order, each with the share of the whole progress reached when it ends.
        /// </summary>
        public abstract List<(double, Func<IObserver<double>, Task>)> GetPortableCreationSteps();

        /// <summary>
        /// Runs the steps, reporting the progress from 0 to 1; a failure ends the making with its kind.
        /// </summary>
        public async Task<PortableCreationResultKind> CreatePortableFileAsync(PortableCreationArgs creationArgs, IObserver<double> progress)
        {
            using (var temporaryDirectory = this.userStoragePathProvider.GetTemporaryDirectory())
            {
                State = new PortableCreationState(creationArgs, temporaryDirectory.Path);
                try
                {
                    double reached = 0;
                    foreach (var (end, step) in GetPortableCreationSteps())
                    {
                        creationArgs.CancellationToken.ThrowIfCancellationRequested();
                        var start = reached;
                        await step(Observer.Create<double>(stepProgress => progress.OnNext(start + ((end - start) * stepProgress))));
                        reached = end;
                        progress.OnNext(reached);
                    }

                    return PortableCreationResultKind.Success;
                }
                catch (PortableFileCreationException exception)
                {
                    return exception.Kind;
                }
                catch (OperationCanceledException)
                {
                    return PortableCreationResultKind.Cancelled;
                }
                catch (XmlException)
                {
                    return PortableCreationResultKind.PdomConversionError;
                }
                catch (IOException exception) when (exception.IsNoAvailableSpace())
                {
                    return PortableCreationResultKind.NoSpaceOnDisk;
                }
                catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
                {
                    return PortableCreationResultKind.Failed;
                }
                finally
                {
                    State = null;
                }
            }
        }

        /// <summary>
        /// Writes the converted content XML as the package's lorvino.xml.
        /// </summary>
        public Task AddLorvinoXmlAsync(IObserver<double> progress)
        {
            this.fileManager.WriteTextFileWithExceptions(PortableContentFolder, "lorvino.xml", State.ConvertedLorvinoXml);
            return TaskExtensions.CompletedTask;
        }

        /// <summary>
        /// Writes the presentation's details, with the product that made the package, as lorvino.json.
        /// </summary>
        public Task AddLorvinoJsonAsync(IObserver<double> progress)
        {
            var lorvinoDescriptor = State.CreationArgs.LorvinoDescriptor;
            var json = this.serializationHelper.Serialize(new
            {
                title = lorvinoDescriptor.Title,
                description = lorvinoDescriptor.Description,
                lastModified = lorvinoDescriptor.LastModifiedAt.ToMillisecondsFrom1970(),
                product = ProductName,
                productVersion = this.environmentInfoProvider.AppVersion
            });
            this.fileManager.WriteTextFileWithExceptions(PortableContentFolder, "lorvino.json", json);
            return TaskExtensions.CompletedTask;
        }

        /// <summary>
        /// Copies the files of the presentation's media library: videos into the videos folder, the rest into
        /// the assets folder.
        /// </summary>
        public Task AddAssetsAsync(IObserver<double> progress)
        {
            var files = this.fileManager.GetFiles(this.mediaStore.GetMediaLibraryPath(State.CreationArgs.LorvinoDescriptor.Lid), "*");
            for (int i = 0; i < files.Length; i++)
            {
                var folder = VideoExtensions.Contains(Path.GetExtension(files[i])) ? "videos" : "assets";
                if (!this.fileManager.CopyFile(files[i], Path.Combine(PortableContentFolder, folder, Path.GetFileName(files[i])), true))
                {
                    throw new PortableFileCreationException(PortableCreationResultKind.Failed, "cannot copy " + files[i], null);
                }

                progress.OnNext((i + 1) / (double)files.Length);
            }

            return TaskExtensions.CompletedTask;
        }

        /// <summary>
        /// Adds the files of the package's player and packs the whole into the archive file.
        /// </summary>
        public Task CreateArchiveAsync(IObserver<double> progress)
        {
            this.localResourceManager.CopyPortablePlayerFiles(State.CreationArgs.CurrentPortableTargetType, State.ContentFolder);
            this.sevenZipManager.CompressFolder(State.ContentFolder, State.CreationArgs.ArchiveFilePath);
            return TaskExtensions.CompletedTask;
        }
    }
}
