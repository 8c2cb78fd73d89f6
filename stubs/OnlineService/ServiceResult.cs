// Stand-in for the online service: the answers its calls give.
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using Newtonsoft.Json;

namespace OnlineService
{
    public static class ServiceResult
    {
        public static ServiceRequestResult<T> Of<T>(T content)
        {
            return new ServiceRequestResult<T> { Content = content, ContentAsString = JsonConvert.SerializeObject(content) };
        }

        /// <summary>
        /// An answer with the error code and no content.
        /// </summary>
        public static ServiceRequestResult<T> Failed<T>(string errorCode)
        {
            return new ServiceRequestResult<T> { ContentAsString = JsonConvert.SerializeObject(new { error = errorCode }) };
        }
    }
}
