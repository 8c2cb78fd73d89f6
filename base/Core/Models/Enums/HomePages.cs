namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// The pages of the home screen.
    /// </summary>
    public enum HomePages
    {
        DefaultContentPage,
        SettingsPage,
        JoinPresentationPage
    }
}
