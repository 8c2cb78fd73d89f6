namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// How the making of a portable package ended.
    /// </summary>
    public enum PortableCreationResultKind
    {
        Success,
        Cancelled,
        PdomConversionError,
        NoSpaceOnDisk,
        Failed
    }
}
