namespace JalleRio.Windows.Desktop.Utils.Update
{
    /// <summary>
    /// An update session has started to look for an update.
    /// </summary>
    public class CheckingForUpdate : ApplicationUpdateEvent
    {
    }
}
