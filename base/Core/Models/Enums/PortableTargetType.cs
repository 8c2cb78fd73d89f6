namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// The player a portable package is made for: the Windows player, or the HTML5 player of other systems.
    /// </summary>
    public enum PortableTargetType
    {
        Windows,
        HTML5
    }
}
