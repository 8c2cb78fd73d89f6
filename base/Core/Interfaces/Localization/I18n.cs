/*
 * Holds the English user-facing texts in one dictionary and hands them out as I18nString values.
 * Each plain property looks up its own name through Get. Each method with arguments fills the
 * placeholders of its text through Format, using the invariant culture. GetTranslation looks up
 * any key and falls back to the key itself. GetTranslatedFileExtensionFilter builds file dialog
 * filter strings from the editor's extension lists, using three private description texts. One
 * shared instance is exported to the container, and the table is filled once in the constructor
 * and never written afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;

namespace JalleRio.Windows.Core.Interfaces.Localization
{
    /// <summary>
    /// The table of user-facing strings, in English; texts can also be looked up by their key.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class I18n
    {
        /// <summary>
        /// Keys of the file dialog descriptions. They have no property of their own and are read
        /// directly from the table by the filter-building code below.
        /// </summary>
        private const string AllFilesFilterDescription = "AllFilesFilterDescription";
        private const string SingleExtensionFilterDescription = "SingleExtensionFilterDescription";
        private const string SupportedFilesFilterDescription = "SupportedFilesFilterDescription";

        /// <summary>
        /// Text by key, compared ordinally, so keys are case-sensitive. Most keys come from nameof
        /// of the member that serves them. The filter keys and the editor sidebar keys have no
        /// member and are reached by key.
        /// </summary>
        private readonly Dictionary<string, string> texts;

        /// <summary>
        /// Filling the table with nameof keeps each key equal to its member's name, so renaming a
        /// member renames its key too. A new property needs a matching entry here, because Get
        /// throws KeyNotFoundException for a missing key. A duplicate key makes the collection
        /// initializer throw ArgumentException when the shared instance is created.
        /// </summary>
        public I18n()
        {
            // The sidebar entries at the end of the initializer use literal keys because no
            // property serves them. Callers reach them through GetTranslation, so a misspelt key
            // comes back as the key itself.
            this.texts = new Dictionary<string, string>(StringComparer.Ordinal)
            {
                { nameof(AllowButton), "Allow" },
                { nameof(AllowInsertMediaWithConversionText), "This file has to be converted online before it can be added to your presentation. Do you want to upload it for conversion?" },
                { nameof(AllowInsertMediaWithConversionTitle), "Convert file online?" },
                { nameof(CancelButton), "Cancel" },
                { nameof(CannotOpenPezFile), "Cannot open .pez file" },
                { nameof(Close), "Close" },
                { nameof(ConflictModifiedLabel), "Last modified {0}" },
                { nameof(ConflictResolutionDialogQuestion), "\"{0}\" was changed both on this computer and online. Which version do you want to keep?" },
                { nameof(ConflictResolutionDialogTitle), "Choose a version" },
                { nameof(CopyOf), "Copy of {0}" },
                { nameof(CoreLicenseRequired), "A Lorvino Classic license is needed to edit this presentation." },
                { nameof(ExportingLorvinoFailedDialogDefaultButton), "OK" },
                { nameof(ExportingLorvinoFailedDialogEditButton), "Edit" },
                { nameof(ExportingLorvinoFailedDialogExportAnywayButton), "Export anyway" },
                { nameof(FacebookUserAssociationErrorErrorMessage), "This Facebook account is not linked to a Lorvino account. Log in with your email address and password instead." },
                { nameof(FailedToAddCollaborator), "Could not add {0}. Please try again." },
                { nameof(ImportConflictDialogImportButton), "Import anyway" },
                { nameof(ImportConflictDialogOpenButton), "Open existing" },
                { nameof(ImportConflictDialogTextFirstLine), "This presentation is already in your library." },
                { nameof(ImportConflictDialogTextSecondLine), "Open the existing presentation, or import the file anyway?" },
                { nameof(ImportConflictDialogTitle), "Presentation already exists" },
                { nameof(ImportFailureDescriptionLine1), "The .pez file could not be imported." },
                { nameof(ImportFailureDescriptionLine2), "The file may be damaged. Please try another file." },
                { nameof(ImportFailureTitle), "Import failed" },
                { nameof(ImportLorvinoFailedDialogImportAnywayButton), "Import anyway" },
                { nameof(InsertMediaWithConversionOfflineErrorText), "This file has to be converted online before it can be added to your presentation. Connect to the internet and try again." },
                { nameof(InsertMediaWithConversionOfflineErrorTitle), "You're offline" },
                { nameof(LicenseExpirationMultiLine), "Your license has expired.\nUpgrade to keep creating and editing presentations." },
                { nameof(LicenseExpirationMultiLineMigrationNeeded), "Your license has expired.\nUpgrade to move your presentations over and keep editing them." },
                { nameof(LicenseExpirationTitle), "Your {0} license for {1} has expired" },
                { nameof(LicenseExpirationTitleMigrationNeeded), "Your {0} license for {1} has expired and your presentations need to be moved" },
                { nameof(LicenseExpirationUpgrade), "Upgrade" },
                { nameof(LicenseChangeTier), "Use Lorvino Business" },
                { nameof(LicenseMismatchGetTheRightApp), "Get the right app" },
                { nameof(LicenseMismatchOtherAppNeededDescription), "Your license is for {0}. Use {0} to open and edit your presentations." },
                { nameof(LicenseMismatchOtherAppNeededTitle), "Your license is for another app" },
                { nameof(LoginEmptyFields), "Enter your email address and password." },
                { nameof(LoginFailed), "Could not log in. Check your email address and password, and try again." },
                { nameof(LoginOffline), "You're offline. Connect to the internet to log in." },
                { nameof(MigrationDiskFullDescription), "There is not enough disk space to move your presentations. Free up some space and start the app again." },
                { nameof(MigrationDiskFullTitle), "Not enough disk space" },
                { nameof(MigrationInProgress), "Moving presentation {0} of {1}..." },
                { nameof(OK), "OK" },
                { nameof(PezExportAssetNotFoundInRepoErrorMessage), "Some media files of this presentation could not be found. You can export it without them." },
                { nameof(PezExportAssetNotFoundInRepoErrorTitle), "Missing media files" },
                { nameof(PezExportChooseAnotherErrorTitle), "Choose another location" },
                { nameof(PezExportNoPermissionToWriteFileErrorMessage), "You don't have permission to save files here. Please choose another folder." },
                { nameof(PezExportNotEnoughDiskSpaceErrorMessage), "There is not enough disk space to export this presentation. Free up some space and try again." },
                { nameof(PezExportNotEnoughDiskSpaceErrorTitle), "Not enough disk space" },
                { nameof(PezExportUnknownErrorTitle), "Export failed" },
                { nameof(PezExportUnkownErrorMessage), "Something went wrong while exporting this presentation. Please try again." },
                { nameof(PezFileFilter), "{0} presentation (*.pez)|*.pez" },
                { nameof(PezImportAssetNotFoundInRepoErrorMessage), "Some media files of this presentation could not be found. You can import it without them." },
                { nameof(PezImportAssetNotFoundInRepoErrorTitle), "Missing media files" },
                { nameof(SyncedPrezis), "Synced presentations" },
                { nameof(TermsOfUseAccept), "Accept" },
                { nameof(TermsOfUseRead), "Read the terms of use" },
                { nameof(TermsOfUseText), "To use Lorvino, please read and accept the terms of use." },
                { nameof(TermsOfUseTitle), "Terms of use" },
                { nameof(TryingToOpenOrImportPezFileWithoutHavingLoggedInViewModelDescriptionLine1), "Log in to open or import a .pez file." },
                { nameof(TryingToOpenOrImportPezFileWithoutHavingLoggedInViewModelTitle), "Please log in first" },
                { nameof(UseShareInsteadOfPezImport), "Your license doesn't allow importing .pez files. Ask the owner to share the presentation with you instead." },
                { nameof(AllPrezis), "All presentations" },
                { nameof(LocalPrezis), "On this computer" },
                { nameof(OwnedByMeFilterName), "Owned by me" },
                { nameof(SharedWithMeFilterName), "Shared with me" },
                { nameof(NewFolder), "New folder" },
                { nameof(NoLorvinoInList), "There are no presentations here yet." },
                { nameof(NoSearchResult), "No presentation matches \"{0}\"." },
                { nameof(IntervalJustNow), "Just now" },
                { nameof(IntervalMinutesAgo), "{0} min ago" },
                { nameof(IntervalHoursAgo), "{0} h ago" },
                { nameof(IntervalYesterday), "Yesterday" },
                { nameof(IntervalDaysAgo), "{0} days ago" },
                { nameof(CardMenuExportTo), "Export to {0}" },
                { nameof(CardMenuShare), "Share" },
                { nameof(CardMenuMoveToLocal), "Move to this computer" },
                { nameof(CardMenuMoveToSynced), "Move to your account" },

                { AllFilesFilterDescription, "All files" },
                { SingleExtensionFilterDescription, "{0} files" },
                { SupportedFilesFilterDescription, "Supported files" },

                { "CoeditEditorSidebarOfflineTitle", "You're offline" },
                { "CoeditEditorSidebarOfflineSubtitle", "Your changes can't be shared right now" },
                { "CoeditEditorSidebarOfflineMessage1", "This presentation is edited together with others, so your changes are only saved online." },
                { "CoeditEditorSidebarOfflineMessage2", "Save a copy to keep working on your own, or continue and wait for the connection to return." },
                { "CoeditEditorSidebarOfflineSaveACopyButtonTitle", "Save a copy" },
                { "CoeditEditorSidebarOfflineSaveACopyButtonSubtitle", "Keep working in your own copy" },
                { "CoeditEditorSidebarOfflineContinueButtonTitle", "Continue" },
                { "CoeditEditorSidebarConflictTitle", "Your changes conflict" },
                { "CoeditEditorSidebarConflictMessage1", "Others changed this presentation while you were offline." },
                { "CoeditEditorSidebarConflictKeepMyVersionButtonTitle", "Keep my version" },
                { "CoeditEditorSidebarConflictKeepMyVersionButtonSubtitle", "Your changes are saved in a copy" },
                { "CoeditEditorSidebarConflictMessage2", "or" },
                { "CoeditEditorSidebarConflictDiscardButtonTitle", "Discard my changes" },
                { "CoeditEditorSidebarConflictDiscardButtonSubtitle", "Continue with the online version" },
                { "CoeditEditorSidebarConflictMessage3", "Discarded changes can't be recovered." }
            };
        }

        /// <summary>
        /// Each property builds a new I18nString from its key on every read. Nothing is cached, and
        /// an entry missing from the table fails at this read, not at construction.
        /// </summary>
        public I18nString AllowButton => this.Get(nameof(AllowButton));

        public I18nString AllowInsertMediaWithConversionText => this.Get(nameof(AllowInsertMediaWithConversionText));

        public I18nString AllowInsertMediaWithConversionTitle => this.Get(nameof(AllowInsertMediaWithConversionTitle));

        public I18nString CancelButton => this.Get(nameof(CancelButton));

        public I18nString CannotOpenPezFile => this.Get(nameof(CannotOpenPezFile));

        public I18nString Close => this.Get(nameof(Close));

        public I18nString ConflictResolutionDialogTitle => this.Get(nameof(ConflictResolutionDialogTitle));

        public I18nString CoreLicenseRequired => this.Get(nameof(CoreLicenseRequired));

        public I18nString ExportingLorvinoFailedDialogDefaultButton => this.Get(nameof(ExportingLorvinoFailedDialogDefaultButton));

        public I18nString ExportingLorvinoFailedDialogEditButton => this.Get(nameof(ExportingLorvinoFailedDialogEditButton));

        public I18nString ExportingLorvinoFailedDialogExportAnywayButton => this.Get(nameof(ExportingLorvinoFailedDialogExportAnywayButton));

        public I18nString FacebookUserAssociationErrorErrorMessage => this.Get(nameof(FacebookUserAssociationErrorErrorMessage));

        public I18nString ImportConflictDialogImportButton => this.Get(nameof(ImportConflictDialogImportButton));

        public I18nString ImportConflictDialogOpenButton => this.Get(nameof(ImportConflictDialogOpenButton));

        public I18nString ImportConflictDialogTextFirstLine => this.Get(nameof(ImportConflictDialogTextFirstLine));

        public I18nString ImportConflictDialogTextSecondLine => this.Get(nameof(ImportConflictDialogTextSecondLine));

        public I18nString ImportConflictDialogTitle => this.Get(nameof(ImportConflictDialogTitle));

        public I18nString ImportFailureDescriptionLine1 => this.Get(nameof(ImportFailureDescriptionLine1));

        public I18nString ImportFailureDescriptionLine2 => this.Get(nameof(ImportFailureDescriptionLine2));

        public I18nString ImportFailureTitle => this.Get(nameof(ImportFailureTitle));

        public I18nString ImportLorvinoFailedDialogImportAnywayButton => this.Get(nameof(ImportLorvinoFailedDialogImportAnywayButton));

        public I18nString InsertMediaWithConversionOfflineErrorText => this.Get(nameof(InsertMediaWithConversionOfflineErrorText));

        public I18nString InsertMediaWithConversionOfflineErrorTitle => this.Get(nameof(InsertMediaWithConversionOfflineErrorTitle));

        public I18nString LicenseExpirationMultiLine => this.Get(nameof(LicenseExpirationMultiLine));

        public I18nString LicenseExpirationMultiLineMigrationNeeded => this.Get(nameof(LicenseExpirationMultiLineMigrationNeeded));

        public I18nString LicenseExpirationUpgrade => this.Get(nameof(LicenseExpirationUpgrade));

        public I18nString LicenseChangeTier => this.Get(nameof(LicenseChangeTier));

        public I18nString LicenseMismatchGetTheRightApp => this.Get(nameof(LicenseMismatchGetTheRightApp));

        public I18nString LicenseMismatchOtherAppNeededTitle => this.Get(nameof(LicenseMismatchOtherAppNeededTitle));

        public I18nString LoginEmptyFields => this.Get(nameof(LoginEmptyFields));

        public I18nString LoginFailed => this.Get(nameof(LoginFailed));

        public I18nString LoginOffline => this.Get(nameof(LoginOffline));

        public I18nString MigrationDiskFullDescription => this.Get(nameof(MigrationDiskFullDescription));

        public I18nString MigrationDiskFullTitle => this.Get(nameof(MigrationDiskFullTitle));

        public I18nString OK => this.Get(nameof(OK));

        public I18nString PezExportAssetNotFoundInRepoErrorMessage => this.Get(nameof(PezExportAssetNotFoundInRepoErrorMessage));

        public I18nString PezExportAssetNotFoundInRepoErrorTitle => this.Get(nameof(PezExportAssetNotFoundInRepoErrorTitle));

        public I18nString PezExportChooseAnotherErrorTitle => this.Get(nameof(PezExportChooseAnotherErrorTitle));

        public I18nString PezExportNoPermissionToWriteFileErrorMessage => this.Get(nameof(PezExportNoPermissionToWriteFileErrorMessage));

        public I18nString PezExportNotEnoughDiskSpaceErrorMessage => this.Get(nameof(PezExportNotEnoughDiskSpaceErrorMessage));

        public I18nString PezExportNotEnoughDiskSpaceErrorTitle => this.Get(nameof(PezExportNotEnoughDiskSpaceErrorTitle));

        public I18nString PezExportUnknownErrorTitle => this.Get(nameof(PezExportUnknownErrorTitle));

        public I18nString PezExportUnkownErrorMessage => this.Get(nameof(PezExportUnkownErrorMessage));

        public I18nString PezImportAssetNotFoundInRepoErrorMessage => this.Get(nameof(PezImportAssetNotFoundInRepoErrorMessage));

        public I18nString PezImportAssetNotFoundInRepoErrorTitle => this.Get(nameof(PezImportAssetNotFoundInRepoErrorTitle));

        public I18nString SyncedPrezis => this.Get(nameof(SyncedPrezis));

        public I18nString TermsOfUseAccept => this.Get(nameof(TermsOfUseAccept));

        public I18nString TermsOfUseRead => this.Get(nameof(TermsOfUseRead));

        public I18nString TermsOfUseText => this.Get(nameof(TermsOfUseText));

        public I18nString TermsOfUseTitle => this.Get(nameof(TermsOfUseTitle));

        public I18nString TryingToOpenOrImportPezFileWithoutHavingLoggedInViewModelDescriptionLine1 =>
            this.Get(nameof(TryingToOpenOrImportPezFileWithoutHavingLoggedInViewModelDescriptionLine1));

        public I18nString TryingToOpenOrImportPezFileWithoutHavingLoggedInViewModelTitle =>
            this.Get(nameof(TryingToOpenOrImportPezFileWithoutHavingLoggedInViewModelTitle));

        public I18nString UseShareInsteadOfPezImport => this.Get(nameof(UseShareInsteadOfPezImport));

        public I18nString AllPrezis => this.Get(nameof(AllPrezis));

        public I18nString LocalPrezis => this.Get(nameof(LocalPrezis));

        public I18nString OwnedByMeFilterName => this.Get(nameof(OwnedByMeFilterName));

        public I18nString SharedWithMeFilterName => this.Get(nameof(SharedWithMeFilterName));

        public I18nString NewFolder => this.Get(nameof(NewFolder));

        public I18nString NoLorvinoInList => this.Get(nameof(NoLorvinoInList));

        public I18nString IntervalJustNow => this.Get(nameof(IntervalJustNow));

        public I18nString IntervalYesterday => this.Get(nameof(IntervalYesterday));

        /// <summary>
        /// Methods with arguments pass their values to the text's placeholders in order. For
        /// example, ConflictModifiedLabel("5 min ago") gives "Last modified 5 min ago".
        /// </summary>
        public I18nString ConflictModifiedLabel(string modifiedInterval)
        {
            return this.Format(nameof(ConflictModifiedLabel), modifiedInterval);
        }

        public I18nString ConflictResolutionDialogQuestion(string lorvinoTitle)
        {
            return this.Format(nameof(ConflictResolutionDialogQuestion), lorvinoTitle);
        }

        public I18nString CopyOf(string lorvinoTitle)
        {
            return this.Format(nameof(CopyOf), lorvinoTitle);
        }

        public I18nString FailedToAddCollaborator(string email)
        {
            return this.Format(nameof(FailedToAddCollaborator), email);
        }

        /// <summary>
        /// Argument order follows the placeholders: appTitle fills {0} and email fills {1}.
        /// Swapping the arguments swaps them in the title.
        /// </summary>
        public I18nString LicenseExpirationTitle(string appTitle, string email)
        {
            return this.Format(nameof(LicenseExpirationTitle), appTitle, email);
        }

        public I18nString LicenseExpirationTitleMigrationNeeded(string appTitle, string email)
        {
            return this.Format(nameof(LicenseExpirationTitleMigrationNeeded), appTitle, email);
        }

        public I18nString LicenseMismatchOtherAppNeededDescription(string otherApplicationName)
        {
            return this.Format(nameof(LicenseMismatchOtherAppNeededDescription), otherApplicationName);
        }

        /// <summary>
        /// MigrationInProgress(3, 10) gives "Moving presentation 3 of 10...". current fills {0} and
        /// total fills {1}.
        /// </summary>
        public I18nString MigrationInProgress(int current, int total)
        {
            return this.Format(nameof(MigrationInProgress), current, total);
        }

        public I18nString NoSearchResult(string searchText)
        {
            return this.Format(nameof(NoSearchResult), searchText);
        }

        /// <summary>
        /// The interval texts take an already computed count. For example, IntervalMinutesAgo(5)
        /// gives "5 min ago", and the same holds for hours and days. Choosing among the interval
        /// texts is left to the caller.
        /// </summary>
        public I18nString IntervalMinutesAgo(int minutes)
        {
            return this.Format(nameof(IntervalMinutesAgo), minutes);
        }

        public I18nString IntervalHoursAgo(int hours)
        {
            return this.Format(nameof(IntervalHoursAgo), hours);
        }

        public I18nString IntervalDaysAgo(int days)
        {
            return this.Format(nameof(IntervalDaysAgo), days);
        }

        /// <summary>
        /// The file dialog filter for .pez files, e.g. "Lorvino Classic presentation (*.pez)|*.pez".
        /// </summary>
        public I18nString PezFileFilter(string appName)
        {
            // appName fills the single {0} in the description. The part after "|" is the fixed
            // pattern the dialog applies.
            return this.Format(nameof(PezFileFilter), appName);
        }

        public I18nString CardMenuExportTo(string extension)
        {
            // The extension is inserted exactly as given, so CardMenuExportTo("PDF") gives "Export
            // to PDF" with no case change.
            return this.Format(nameof(CardMenuExportTo), extension);
        }

        public I18nString CardMenuShare => this.Get(nameof(CardMenuShare));

        public I18nString CardMenuMoveToLocal => this.Get(nameof(CardMenuMoveToLocal));

        public I18nString CardMenuMoveToSynced => this.Get(nameof(CardMenuMoveToSynced));

        /// <summary>
        /// Looks a text up by its key; an unknown key comes back as the key itself.
        /// </summary>
        public I18nString GetTranslation(string key)
        {
            // A null key skips the lookup, because Dictionary.TryGetValue throws on null. The null
            // is then passed on to I18nString below.
            if (key != null && this.texts.TryGetValue(key, out var text))
            {
                return new I18nString(text);
            }

            // Unlike Get, a miss does not throw. For example, GetTranslation("SomeMissingKey")
            // gives "SomeMissingKey", so a gap shows up on screen as the raw key.
            return new I18nString(key);
        }

        /// <summary>
        /// Turns the editor's untranslated filter into a file dialog filter. A list of extensions
        /// (".jpg;.png", "*.pdf", ".*") gets a described entry, e.g. "Supported files (*.jpg, *.png)|*.jpg;*.png";
        /// a filter that already has "description|patterns" pairs keeps its descriptions.
        /// </summary>
        public I18nString GetTranslatedFileExtensionFilter(string filter)
        {
            // An empty or whitespace-only filter gives only the all-files entry, "All files
            // (*.*)|*.*".
            if (string.IsNullOrWhiteSpace(filter))
            {
                return new I18nString(this.BuildAllFilesFilter());
            }

            // A "|" means the filter is already made of description and pattern pairs. Only the
            // pattern halves are normalised, and the descriptions stay untranslated.
            if (filter.Contains("|"))
            {
                var parts = filter.Split('|');
                // Odd indexes hold the pattern lists. For example, "Images|jpg png" splits into
                // "Images" and "jpg png", and becomes "Images|*.jpg;*.png". A trailing description
                // without patterns is left as it is.
                for (int i = 1; i < parts.Length; i += 2)
                {
                    parts[i] = string.Join(";", SplitExtensions(parts[i]).Select(ToPattern));
                }

                return new I18nString(string.Join("|", parts));
            }

            // Duplicates that differ only in case collapse to the first one seen. For example,
            // ".JPG;.jpg" keeps ".JPG" alone.
            var extensions = SplitExtensions(filter).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            // Both "*.*" and ".*" normalise to ".*" in SplitExtensions. That marker is taken out
            // of the list and later added back as its own all-files entry. List.Remove reports
            // whether it was there.
            bool includesAllFiles = extensions.Remove(".*");

            // This covers a filter holding only the all-files marker, or only separators and stars
            // such as "*" or ";;". SplitExtensions yields nothing for these.
            if (extensions.Count == 0)
            {
                return new I18nString(this.BuildAllFilesFilter());
            }

            // One extension names itself. For example, ".pdf" is trimmed to "pdf", upper-cased to
            // "PDF", and gives "PDF files". Two or more extensions use the generic description.
            string description = extensions.Count == 1
                ? string.Format(CultureInfo.InvariantCulture, this.texts[SingleExtensionFilterDescription], extensions[0].TrimStart('.').ToUpperInvariant())
                : this.texts[SupportedFilesFilterDescription];
            var patterns = extensions.Select(ToPattern).ToList();
            // The description lists the patterns with ", " for reading, while the part after "|"
            // joins them with ";" as the dialog expects. For example: "PDF files (*.pdf)|*.pdf".
            string result = description + " (" + string.Join(", ", patterns) + ")|" + string.Join(";", patterns);

            // The all-files entry goes last, as a separate choice. For example, ".pdf;*.*" gives
            // "PDF files (*.pdf)|*.pdf|All files (*.*)|*.*".
            if (includesAllFiles)
            {
                result += "|" + this.BuildAllFilesFilter();
            }

            return new I18nString(result);
        }

        /// <summary>
        /// Uses the indexer, so a key missing from the table throws KeyNotFoundException. Every
        /// caller passes nameof of its own member, which the constructor is expected to list.
        /// </summary>
        private I18nString Get(string key)
        {
            return new I18nString(this.texts[key]);
        }

        /// <summary>
        /// Uses the invariant culture, so the result does not depend on the user's regional
        /// settings. A text with more placeholders than arguments throws FormatException, and extra
        /// arguments are ignored.
        /// </summary>
        private I18nString Format(string key, params object[] args)
        {
            return new I18nString(string.Format(CultureInfo.InvariantCulture, this.texts[key], args));
        }

        /// <summary>
        /// One description and pattern pair. It is either returned alone or appended after "|" as
        /// the last choice of a longer filter.
        /// </summary>
        private string BuildAllFilesFilter()
        {
            return this.texts[AllFilesFilterDescription] + " (*.*)|*.*";
        }

        /// <summary>
        /// Splits on semicolons, commas and spaces, strips leading stars, drops empty pieces, and
        /// adds a missing dot. For example, "*.jpg, png" gives ".jpg" and ".png", and a lone "*"
        /// gives nothing. The sequence is lazy, so each caller that enumerates it redoes the work.
        /// </summary>
        private static IEnumerable<string> SplitExtensions(string extensions)
        {
            return extensions
                .Split(new[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(extension => extension.Trim().TrimStart('*'))
                .Where(extension => extension.Length > 0)
                .Select(extension => extension.StartsWith(".", StringComparison.Ordinal) ? extension : "." + extension);
        }

        /// <summary>
        /// For example, ".png" becomes "*.png", and the marker ".*" becomes "*.*".
        /// </summary>
        private static string ToPattern(string extension)
        {
            return "*" + extension;
        }
    }
}
