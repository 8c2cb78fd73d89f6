namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// The URLs of requests the editor makes that the program answers itself.
    /// </summary>
    public static class AppGeneratedRequestUrls
    {
        /// <summary>
        /// The editor asking for the online version of the presentation; the group is its Oid.
        /// </summary>
        public const string PresentationServiceVersionUrlRegex = @"^https://lorvino\.com/api/presentations/([^/?#]+)/version/?(?:[?#].*)?$";

        public const string MediaUploadUrl = "https://mediaupload.lorvino.com/upload/{0}/";

        public const string MediaUploadUrlRegex = @"^https://mediaupload\.lorvino\.com/upload/([^/?#]+)/?$";

        public const string MediaUploadSuccessUrl = "https://mediaupload.lorvino.com/complete/{0}/";

        public const string MediaUploadSuccessUrlRegex = @"^https://mediaupload\.lorvino\.com/complete/([^/?#]+)/?$";

        public const string MediaConversionProgressUrl = "https://conversion.lorvino.com/progress/{0}/";

        public const string MediaConversionProgressUrlRegex = @"^https://conversion\.lorvino\.com/progress/([^/?#]+)/?$";

        public const string MediaConversionFinishUrl = "https://conversion.lorvino.com/finish/{0}/";

        public const string MediaConversionFinishUrlRegex = @"^https://conversion\.lorvino\.com/finish/([^/?#]+)/?$";

        /// <summary>
        /// Where the page sends a file dropped on it; the group is the id of its upload.
        /// </summary>
        public const string S3UploadProxyServerUrlForDragAndDrop = @"^https://mediaupload\.lorvino\.com/drop/([^/?#]+)/?$";

        /// <summary>
        /// Removing an object from the personal library; the group is the object's id.
        /// </summary>
        public const string DeleteObjectFromPersonalLibraryUrlRegex = @"^https://objectlibrary\.lorvino\.com/object/delete/([^/?#]+)/?$";

        /// <summary>
        /// The content of a frame the user inserts from the suggestions or a search.
        /// </summary>
        public const string InsertFrameUrlRegex = @"^https://search\.lorvino\.com/frame/.+$";

        /// <summary>
        /// Removing one of the user's themes; the group is the theme's id.
        /// </summary>
        public const string DeleteUserStyleUrlRegex = @"^https://themeservice\.lorvino\.com/theme/delete/([^/?#]+)/?$";

        /// <summary>
        /// The page saving the presentation's content; the group is its id.
        /// </summary>
        public const string PresentationServiceUrlRegex = @"^https://lorvino\.com/api/presentations/([^/?#]+)/?(?:\?.*)?$";

        /// <summary>
        /// The page saving the presentation's preview images; the group is its id.
        /// </summary>
        public const string PreviewSaveUrlRegex = @"^https://lorvino\.com/api/presentations/([^/?#]+)/preview/?(?:\?.*)?$";

        /// <summary>
        /// The page loading the content XML of the presentation open in the editor; the group is its id.
        /// </summary>
        public const string LorvinoContentUrlRegex = @"^https://lorvino\.com/api/presentations/([^/?#]+)/content/?(?:\?.*)?$";

        /// <summary>
        /// The page asking whether it opens the presentation to edit or to present.
        /// </summary>
        public const string OpeningModeUrl = "https://interop_service/opening_mode/";

        public const string TokenUrl = "https://interop_service/token/";

        /// <summary>
        /// The editor's user settings: read with a GET, saved with a POST of their JSON.
        /// </summary>
        public const string UserSettingsUrl = "https://interop_service/user_settings/";
    }
}
