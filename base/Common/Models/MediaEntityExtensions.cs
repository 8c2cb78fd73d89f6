/*
 * Both conversions create a new derived entity and fill it through one shared copy step, so the
 * base fields travel the same way. The fields that only the derived type has are left at their
 * defaults for the caller to set.
 */
namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// Copies a media entity into its upload or package form; a null entity gives null.
    /// </summary>
    public static class MediaEntityExtensions
    {
        public static UploadMediaEntity ToUploadMediaEntity(this MediaEntity mediaEntity)
        {
            if (mediaEntity == null)
            {
                return null;
            }

            var uploadMediaEntity = new UploadMediaEntity();
            CopyTo(mediaEntity, uploadMediaEntity);
            return uploadMediaEntity;
        }

        public static PezMediaEntity ToPezMediaEntity(this MediaEntity mediaEntity)
        {
            if (mediaEntity == null)
            {
                return null;
            }

            var pezMediaEntity = new PezMediaEntity();
            CopyTo(mediaEntity, pezMediaEntity);
            return pezMediaEntity;
        }

        /// <summary>
        /// Only the four base fields are copied. A field added to MediaEntity must also be added
        /// here, or both conversions drop it.
        /// </summary>
        private static void CopyTo(MediaEntity source, MediaEntity target)
        {
            target.Url = source.Url;
            target.UnifiedUrl = source.UnifiedUrl;
            target.FileName = source.FileName;
            target.MediaState = source.MediaState;
        }
    }
}
