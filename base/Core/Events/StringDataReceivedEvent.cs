namespace JalleRio.Windows.Core.Events
{
    /// <summary>
    /// Published on the event aggregator when a later copy of the program hands its data to the running one.
    /// </summary>
    public class StringDataReceivedEvent
    {
        public StringDataReceivedEvent(string stringData)
        {
            this.StringData = stringData;
        }

        public string StringData { get; private set; }
    }
}
