namespace JalleRio.Windows.Desktop.Utils.Update
{
    /// <summary>
    /// Something that happened while updating the program.
    /// </summary>
    public abstract class ApplicationUpdateEvent
    {
    }
}
