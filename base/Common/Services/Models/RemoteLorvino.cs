using System;
using Newtonsoft.Json;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// A presentation of the online account as the service describes it.
    /// </summary>
    public class RemoteLorvino
    {
        [JsonProperty("oid")]
        public Oid Oid { get; set; }

        [JsonProperty("version")]
        public uint Version { get; set; }

        /// <summary>
        /// The last change of the online copy, in the server's local time unless marked as UTC.
        /// </summary>
        [JsonProperty("lastModifiedAt")]
        public DateTime LastModifiedAt { get; set; }
    }
}
