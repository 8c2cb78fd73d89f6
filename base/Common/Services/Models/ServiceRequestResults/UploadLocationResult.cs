using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    /// <summary>
    /// Where an uploaded file was put.
    /// </summary>
    public class UploadLocationResult
    {
        [JsonProperty("location")]
        public string Location { get; set; }
    }
}
