using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// The online service's personal object library and frame suggestions; each call answers with the
    /// server's JSON, or null when the server gave no answer.
    /// </summary>
    [InheritedExport]
    public interface IPersonalLibraryService
    {
        /// <summary>
        /// The user's objects under "user_objects", each with its "content_access_urls".
        /// </summary>
        Task<string> GetObjectsJson();

        /// <summary>
        /// Saves the object the editor posted and answers with it.
        /// </summary>
        Task<string> AddObject(byte[] postData);

        Task<string> DeleteObject(string objectId);

        /// <summary>
        /// The suggested frames under "frames", each with its "thumbnail_url".
        /// </summary>
        Task<string> GetFrameRecommendationsJson();

        /// <summary>
        /// The frames matching the search the editor posted, in the shape of the suggestions.
        /// </summary>
        Task<string> SearchForFrames(byte[] postData);
    }
}
