using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;

namespace JalleRio.Windows.Common.Services.Utils
{
    public static class ServiceRequestResultExtensions
    {
        /// <summary>
        /// Whether the service answered with content that could be read.
        /// </summary>
        public static bool IsValidResult<T>(this ServiceRequestResult<T> result)
        {
            return result != null && result.Content != null;
        }

        /// <summary>
        /// Whether the request did what it was for.
        /// </summary>
        public static bool Succeeded<T>(this ServiceRequestResult<T> result)
        {
            return result.IsValidResult();
        }
    }
}
