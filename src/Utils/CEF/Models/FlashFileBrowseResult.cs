/*
 * JSON shapes returned to the browser side for file requests. A browse result is a cancellation
 * without files, or an "open" action with a list of file references. A separate result says
 * whether an insert is allowed, with an error message. Newtonsoft.Json uses the JsonProperty names
 * as the serialized keys.
 */
using Newtonsoft.Json;

namespace Lorvino.Desktop.Utils.Cef.Models
{
    public class FlashFileBrowseResult
    {
        /// <summary>
        /// A cancelled browse leaves FileReferences null, which Newtonsoft.Json writes as "files":
        /// null under its default settings.
        /// </summary>
        public FlashFileBrowseResult()
        {
            Action = "cancel";
        }

        public FlashFileBrowseResult(FlashFileReference[] fileReferences)
        {
            Action = "open";
            FileReferences = fileReferences;
        }

        /// <summary>
        /// Always 200, for a cancel as well as an open. The outcome is carried by "action".
        /// </summary>
        [JsonProperty("status_code")]
        public int StatusCode => 200;

        [JsonProperty("action")]
        public string Action { get; private set; }

        /// <summary>
        /// Example output: {"status_code":200,"action":"open","files":[{"path":"...","size":123}]}.
        /// </summary>
        [JsonProperty("files")]
        public FlashFileReference[] FileReferences { get; private set; }
    }

    public class FlashFileInsertAllowedResult
    {
        public FlashFileInsertAllowedResult(bool allowed, string errorMessage)
        {
            IsAllowed = allowed;
            ErrorMessage = errorMessage;
        }

        [JsonProperty("allowed")]
        public bool IsAllowed { get; private set; }

        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; private set; }
    }

    public class FlashFileReference
    {
        public FlashFileReference(string filePath, long fileSize)
        {
            FilePath = filePath;
            FileSize = fileSize;
        }

        [JsonProperty("path")]
        public string FilePath { get; private set; }

        [JsonProperty("size")]
        public long FileSize { get; private set; }
    }
}
