namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    /// <summary>
    /// The answer of the online service to one call: its body as received and as read into T. A result
    /// made with no answer has neither.
    /// </summary>
    public class ServiceRequestResult<T>
    {
        /// <summary>
        /// The body read into T; default when there was no answer or it could not be read.
        /// </summary>
        public T Content { get; set; }

        /// <summary>
        /// The body as received; null when there was no answer.
        /// </summary>
        public string ContentAsString { get; set; }
    }
}
