namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// The pages of the start screen.
    /// </summary>
    public enum StartPages
    {
        Login,
        JoinPresentation
    }
}
