/*
 * Exports presentations to .pez and portable archives from a source store and imports them into a
 * target store, both inside one PezWorld. The checks cover content, media, titles, the dialogs
 * shown on failures and conflicts, and what ends up opened or synced. Dialog answers come from
 * handlers registered behind world.Dialogs that read a captured answer variable, so one test can
 * run the same flow with each button. The sign-in test builds the main shell by reflection, and
 * the portable tests read back the zip that was written.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Interfaces.IO;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Localization;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.LorvinoStatus;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.IO;
using JalleRio.Windows.Desktop.Utils.Resources;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Interfaces.IO;
using Lorvino.Desktop.Models;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.Utils;
using Lorvino.Desktop.Utils.IO;
using Lorvino.Desktop.ViewModels;
using Lorvino.Desktop.ViewModels.Dialogs;
using Xunit;

namespace Lorvino.Desktop.Tests.Pez
{
    public class PezTests
    {
        /// <summary>
        /// The dialogs' images have pack addresses, whose scheme WPF registers; here it is registered plainly.
        /// </summary>
        static PezTests()
        {
            // Registering a scheme that is already known throws, so the check lets this run in a
            // process where pack is already registered.
            if (!UriParser.IsKnownScheme("pack"))
            {
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
            }
        }

        [Fact]
        public async Task ExportedLorvino_ImportsIntoAnotherStoreWithItsContentMediaAndTitle_AndIsSyncedAfterTheSuccessAnimation()
        {
            using (var world = new PezWorld())
            {
                // The source gets an image and an audio file as media. The null second argument
                // leaves it without an Oid, the place the conflict test passes an existing Oid.
                var source = await world.AddSourceLorvinoAsync("Trip to Rome", null, "photo.png", "song.mp3");

                await world.CreateExporter().ExportToPezAsync(source);
                await world.CreateImporter().ImportDroppedPezFile(world.PezFilePath);

                var imported = Assert.Single(world.TargetStore.LorvinoDescriptors);
                Assert.Equal("Trip to Rome", imported.Title);
                var xml = await world.TargetStore.GetLorvinoXmlContent(imported.Lid);
                var document = new XmlDocument();
                document.LoadXml(xml);
                // The imported XML keeps the object ids img1 and txt1 in that order, the text
                // Hello, and a playTrack step in the path.
                Assert.Equal(new[] { "img1", "txt1" }, document.SelectNodes("//object/@id").Cast<XmlNode>().Select(node => node.Value));
                Assert.Equal("Hello", document.SelectSingleNode("//object[@id='txt1']/p").InnerText);
                Assert.NotNull(document.SelectSingleNode("/zuiprezi/path/s/playTrack"));
                // Each source media file must reappear once in the target's media. It is found by
                // its bytes because the imported file gets its own name. That new name must appear
                // in the XML and among the media objects the processor collects.
                var media = Directory.GetFiles(PezWorld.MediaLibrary(world.Target, imported.Lid));
                Assert.Equal(2, media.Length);
                foreach (var fileName in new[] { "photo.png", "song.mp3" })
                {
                    var sourceBytes = File.ReadAllBytes(Path.Combine(PezWorld.MediaLibrary(world.Source, source.Lid), fileName));
                    var importedFile = media.Single(file => File.ReadAllBytes(file).SequenceEqual(sourceBytes));
                    Assert.Contains(PezWorld.LocalHost + Path.GetFileName(importedFile), xml);
                    Assert.Contains(PezWorld.LocalHost + Path.GetFileName(importedFile), world.XmlProcessor.CollectMediaObjects(xml).Select(entity => entity.Url));
                }

                // Synchronization is requested only after the card's success and progress
                // animations. Advancing the timer by both durations triggers the request.
                world.Timer.AdvanceBy(LorvinoCardViewModel.SuccessAnimationDuration + LorvinoCardViewModel.ProgressAnimationDuration);
                Assert.Same(imported, StoreFake.Behind(world.SyncManager).CallsOf("AddPrioritySynchronizationAsync").Single()[0]);
            }
        }

        [Fact]
        public async Task ExportFailureAnswers_ExportAnywayWritesWithoutTheMissingMedia_EditOpensTheLorvino()
        {
            using (var world = new PezWorld())
            {
                var source = await world.AddSourceLorvinoAsync("Missing song", null, "photo.png");
                // The dialog handler reads answer when it runs, so reassigning answer changes the
                // choice made at the next export.
                var answer = CommonUserAction.DefaultButton;
                StoreFake.Behind(world.Dialogs).Answer("ShowPezExportFailureAsync", arguments => Task.FromResult(
                    new PezExportFailureDialogViewModel(new LocalizableViewModelHelper(), new I18n(), (ExportFileCreationError)arguments[0]).CreateNewResult(answer)));

                await world.CreateExporter().ExportToPezAsync(source);

                // Only photo.png exists, so the exporter reports MissingAssets. The default answer
                // still writes the archive, with photo.png as its only repo file.
                Assert.Equal(ExportFileCreationError.MissingAssets, StoreFake.Behind(world.Dialogs).CallsOf("ShowPezExportFailureAsync").Single()[0]);
                using (var archive = ZipFile.OpenRead(world.PezFilePath))
                {
                    Assert.Equal(new[] { "lorvino/repo/photo.png" }, archive.Entries.Select(entry => entry.FullName).Where(name => name.StartsWith("lorvino/repo/") && !name.EndsWith("/")));
                }

                File.Delete(world.PezFilePath);
                // The fallback answer writes no file and opens the source presentation for editing
                // instead.
                answer = CommonUserAction.FallbackButton;
                await world.CreateExporter().ExportToPezAsync(source);

                Assert.False(File.Exists(world.PezFilePath));
                Assert.Same(source, StoreFake.Behind(world.Opener).CallsOf("OpenLorvinoDescriptor").Single()[0]);
            }
        }

        [Fact]
        public async Task ImportFailureAnswers_CancelImportsNothing_ImportAnywayImportsWithoutTheMissingMedia()
        {
            using (var world = new PezWorld())
            {
                var answer = CommonUserAction.DefaultButton;
                // Export failures are answered with ExportAnyway, so the archive is written
                // without its song. Import failures take whatever answer holds at that moment.
                StoreFake.Behind(world.Dialogs)
                    .Answer("ShowPezExportFailureAsync", arguments => Task.FromResult(new PezExportFailureDialogResult { SelectedAction = PezExportFailureAction.ExportAnyway }))
                    .Answer("ShowPezImportFailureAsync", arguments => Task.FromResult(
                        new PezImportFailureDialogViewModel(new LocalizableViewModelHelper(), new I18n(), (PezFileImportError)arguments[0]).CreateNewResult(answer)));
                await world.CreateExporter().ExportToPezAsync(await world.AddSourceLorvinoAsync("Missing song", null, "photo.png"));
                // The first import is answered with the fallback button, which imports nothing and
                // opens no import session.
                answer = CommonUserAction.FallbackButton;

                await world.CreateImporter().ImportDroppedPezFile(world.PezFilePath);

                Assert.Equal(PezFileImportError.AssetNotFoundInRepo, StoreFake.Behind(world.Dialogs).CallsOf("ShowPezImportFailureAsync").Single()[0]);
                Assert.Empty(world.TargetStore.LorvinoDescriptors);
                Assert.Empty(world.ImportStatuses.ImportSessions);

                // The default answer imports anyway: one presentation with only the photo in its
                // media, and one import session that holds it.
                answer = CommonUserAction.DefaultButton;
                await world.CreateImporter().ImportDroppedPezFile(world.PezFilePath);

                var imported = Assert.Single(world.TargetStore.LorvinoDescriptors);
                Assert.Single(Directory.GetFiles(PezWorld.MediaLibrary(world.Target, imported.Lid)));
                Assert.Same(imported, Assert.Single(world.ImportStatuses.ImportSessions).LorvinoDescriptor);
            }
        }

        [Fact]
        public async Task ImportConflictAnswers_OpenOpensThePresentationHere_ImportAddsACopy()
        {
            using (var world = new PezWorld())
            {
                // The target already holds a synced presentation, and the exported one carries its
                // Oid, so importing it meets a conflict.
                var here = world.Target.SyncedDescriptor("here-1", "Here already");
                await world.TargetStore.AddAndSaveLorvinoDescriptorAsync(here);
                await world.CreateExporter().ExportToPezAsync(await world.AddSourceLorvinoAsync("Shared", here.Oid, "photo.png", "song.mp3"));
                var answer = CommonUserAction.DefaultButton;
                StoreFake.Behind(world.Dialogs).Answer("ShowPezImportConflictAsync", arguments => Task.FromResult(
                    new PezImportConflictDialogViewModel(new LocalizableViewModelHelper(), new I18n(), (Uri)arguments[0]).CreateNewResult(answer)));

                // With the default answer the existing presentation is opened and nothing is added
                // to the store.
                await world.CreateImporter().ImportDroppedPezFile(world.PezFilePath);

                Assert.Same(here, StoreFake.Behind(world.Opener).CallsOf("OpenLorvinoDescriptor").Single()[0]);
                Assert.Same(here, Assert.Single(world.TargetStore.LorvinoDescriptors));

                answer = CommonUserAction.FallbackButton;
                // The fallback answer adds a copy without an Oid, and the opener is not called a
                // second time.
                await world.CreateImporter().ImportDroppedPezFile(world.PezFilePath);

                var copy = Assert.Single(world.TargetStore.LorvinoDescriptors, descriptor => descriptor != here);
                Assert.Equal("Shared", copy.Title);
                Assert.Null(copy.Oid);
                Assert.Single(StoreFake.Behind(world.Opener).CallsOf("OpenLorvinoDescriptor"));
            }
        }

        [Fact]
        public async Task ImportWithoutSignIn_ShowsTheSignInDialogAndImportsNothing()
        {
            var dialogs = StoreFake.Of<ICoreDialogDisplayer>();
            var importer = StoreFake.Of<IPezFileImporter>();
            // Each constructor parameter of CoreMainShellViewModel gets an object from
            // StoreFake.Of for its type, made through reflection. The dialog displayer and the
            // importer are supplied by the test so their calls can be read, and I18n is a real
            // instance.
            var arguments = typeof(CoreMainShellViewModel).GetConstructors().Single().GetParameters()
                .Select(parameter => parameter.ParameterType == typeof(ICoreDialogDisplayer) ? dialogs
                                     : parameter.ParameterType == typeof(IPezFileImporter) ? importer
                                     : parameter.ParameterType == typeof(I18n) ? new I18n()
                                     : typeof(StoreFake).GetMethod(nameof(StoreFake.Of)).MakeGenericMethod(parameter.ParameterType).Invoke(null, new object[] { null }))
                .ToArray();
            var shell = (CoreMainShellViewModel)Activator.CreateInstance(typeof(CoreMainShellViewModel), arguments);

            // No sign-in was set up, so the shell shows the sign-in dialog once and the importer
            // receives no call at all.
            await shell.ImportPezFilesAsync(new[] { Path.Combine(Path.GetTempPath(), "dropped.pez") });

            Assert.Single(StoreFake.Behind(dialogs).CallsOf("ShowTryingToOpenOrImportPezFileWithoutHavingLoggedIn"));
            Assert.Empty(StoreFake.Behind(importer).Calls);
        }

        [Fact]
        public async Task PortableExportOfTheCardMenu_WritesThePackageForItsPlayer_DamagedContentEndsInTheFailureMessage()
        {
            using (var world = new PezWorld())
            {
                var source = await world.AddSourceLorvinoAsync("Trip to Rome", null, "photo.png");
                var archivePath = Path.Combine(world.Source.Root, "Trip to Rome.zip");
                IFluentMessageBox messageBox = null;
                // WithOkButton returns the same message box, so chained calls stay on it, and
                // awaiting it yields DefaultSelected straight away.
                messageBox = StoreFake.Of<IFluentMessageBox>(fake => fake.Answer("WithOkButton", arguments => messageBox).Returns("GetAwaiter", Task.FromResult(MessageBoxResult.DefaultSelected).GetAwaiter()));
                StoreFake.Behind(world.Dialogs).Returns("ShowMessageBoxAsync", messageBox);
                ILorvinoFileExporter exporter = new WindowsPortableFileExporter(CreatePortableFileCreator(world), world.Dialogs, StoreFake.Of<IViewManager>(fake => fake.Returns("PromptUserFileSaveSelection", archivePath)),
                    StoreFake.Of<IUriNavigator>(), new ExportStatusViewModelGetter(), world.Source.I18n, StoreFake.Of<IExportLoggingHelper>(), new SchedulerHelper(), StoreFake.Of<IFakeProgressCreator>());

                await exporter.ExportLorvinoFileAsync(source);

                using (var archive = ZipFile.OpenRead(archivePath))
                {
                    // The archive holds the player executable plus a content folder with the
                    // asset, the JSON and the XML. Names are compared in ordinal order.
                    const string Content = "Portable Lorvino/Lorvino.portable-v401/";
                    Assert.Equal(new[] { "Portable Lorvino/Lorvino.exe", Content + "assets/photo.png", Content + "lorvino.json", Content + "lorvino.xml" },
                                 archive.Entries.Select(entry => entry.FullName).OrderBy(name => name, StringComparer.Ordinal));
                    using (var reader = new StreamReader(archive.GetEntry(Content + "lorvino.xml").Open()))
                    {
                        // The portable package keeps the source XML text unchanged.
                        Assert.Equal(PezWorld.LorvinoXml, reader.ReadToEnd());
                    }
                }

                File.Delete(archivePath);
                // Unclosed XML makes the second export fail. No archive is left behind, and the
                // message box receives Export failed as its second argument.
                await world.SourceStore.SaveLorvinoXmlAsync(source.Lid, "<zuiprezi><zui-table>");
                await exporter.ExportLorvinoFileAsync(source);

                Assert.False(File.Exists(archivePath));
                Assert.Equal("Export failed", StoreFake.Behind(world.Dialogs).CallsOf("ShowMessageBoxAsync").Single()[1].ToString());
            }
        }

        [Fact]
        public async Task PortableExportForTheHtml5Player_RenamesEachF4vVideoOnALineToMp4()
        {
            using (var world = new PezWorld())
            {
                var source = await world.AddSourceLorvinoAsync("Clips", null, "a.f4v", "b.f4v");
                // Builds two onlineAssetUrl entries on the local host with a chosen extension, so
                // the input and the expected output differ only in that extension.
                string Videos(string extension) => "<onlineAssetUrl><string value=\"" + PezWorld.LocalHost + "a" + extension + "\"/></onlineAssetUrl>" +
                                                   "<onlineAssetUrl><string value=\"" + PezWorld.LocalHost + "b" + extension + "\"/></onlineAssetUrl>";
                await world.SourceStore.SaveLorvinoXmlAsync(source.Lid, PezWorld.LorvinoXml.Replace("</zui-table>", Videos(".f4v") + "</zui-table>"));
                var archivePath = Path.Combine(world.Source.Root, "Clips.zip");
                ILorvinoFileExporter exporter = new HTML5PortableFileExporter(CreatePortableFileCreator(world), world.Dialogs, StoreFake.Of<IViewManager>(fake => fake.Returns("PromptUserFileSaveSelection", archivePath)),
                    StoreFake.Of<IUriNavigator>(), new ExportStatusViewModelGetter(), world.Source.I18n, StoreFake.Of<IExportLoggingHelper>(), new SchedulerHelper(), StoreFake.Of<IFakeProgressCreator>());

                await exporter.ExportLorvinoFileAsync(source);

                using (var archive = ZipFile.OpenRead(archivePath))
                using (var reader = new StreamReader(archive.GetEntry("Portable Lorvino/Lorvino.portable-v401/lorvino.xml").Open()))
                {
                    // The HTML5 exporter rewrites both .f4v URLs to .mp4 and leaves the rest of
                    // the XML equal to the source.
                    Assert.Equal(PezWorld.LorvinoXml.Replace("</zui-table>", Videos(".mp4") + "</zui-table>"), reader.ReadToEnd());
                }
            }
        }

        /// <summary>
        /// The creator uses the source side's file manager, store, media store and paths, together
        /// with SevenZipManager, the world's XML processor, and an FLV converter whose services
        /// come from StoreFake.Of.
        /// </summary>
        private static CorePortableFileCreator CreatePortableFileCreator(PezWorld world)
        {
            var fileManager = world.Source.FileManager;
            return new CorePortableFileCreator(new LocalResourceManager(StoreFake.Of<ICachedResourceLocator>(), InstalledResources(), fileManager),
                fileManager, new SevenZipManager(), world.SourceStore, world.MediaManager, world.SourceMediaStore, new SerializationHelper(), world.Source.Paths,
                StoreFake.Of<IThumbnailExtractor>(), StoreFake.Of<IConnectionHealthChecker>(), StoreFake.Of<IFontHelper>(), StoreFake.Of<IEnvironmentInfoProvider>(),
                StoreFake.Of<IPortableUtility>(), new CorePdomServiceProvider(world.XmlProcessor),
                new CoreFlvConverter(StoreFake.Of<IFlvConverter>(), world.XmlProcessor, world.SourceMediaStore, StoreFake.Of<IBinaryDownloaderService>(), world.MediaManager),
                world.XmlProcessor, StoreFake.Of<ISyncManager>());
        }

        /// <summary>
        /// The resources installed with the program, as they are copied next to the tests.
        /// </summary>
        private static IInstalledResourceLocator InstalledResources()
        {
            // The portable player folder is looked up by the argument's text under
            // Resources/Portable in the test output folder.
            return StoreFake.Of<IInstalledResourceLocator>(fake => fake.Answer("GetPortablePlayerFolderPath",
                arguments => Path.Combine(AppContext.BaseDirectory, "Resources", "Portable", arguments[0].ToString())));
        }
    }
}
