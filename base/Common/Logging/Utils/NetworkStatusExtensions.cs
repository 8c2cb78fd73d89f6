namespace JalleRio.Windows.Common.Logging.Utils
{
    /// <summary>
    /// The network status as log entries write it.
    /// </summary>
    public static class NetworkStatusExtensions
    {
        public static string ToNetworkConnectionString(this bool isOnline)
        {
            return isOnline ? "online" : "offline";
        }
    }
}
