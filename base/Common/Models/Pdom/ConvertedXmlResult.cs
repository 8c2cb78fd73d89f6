namespace JalleRio.Windows.Common.Models.Pdom
{
    /// <summary>
    /// The content XML brought to the current schema, or the failure to do so.
    /// </summary>
    public class ConvertedXmlResult
    {
        public string Xml { get; set; }

        public bool IsPdomConversionError { get; set; }
    }
}
