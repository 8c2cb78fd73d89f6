namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping
{
    /// <summary>
    /// Where a mapped resource comes from.
    /// </summary>
    public enum ResourceType
    {
        /// <summary>
        /// Embedded in the program, named under "Assets.Editor." (e.g. "flash.js.editor.js").
        /// </summary>
        Asset,

        /// <summary>
        /// A file read when asked for, its path relative to the program's folder (e.g. "flash\resources\layouts\a.png").
        /// </summary>
        Lazy
    }
}
