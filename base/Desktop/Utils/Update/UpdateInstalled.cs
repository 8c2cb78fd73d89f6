namespace JalleRio.Windows.Desktop.Utils.Update
{
    /// <summary>
    /// The update is installed.
    /// </summary>
    public class UpdateInstalled<TUpdateInfo> : ApplicationUpdateEvent where TUpdateInfo : UpdateInfo
    {
        /// <summary>
        /// The update info is stored as given; the constructor does not check it for null.
        /// </summary>
        public UpdateInstalled(TUpdateInfo updateInfo)
        {
            this.UpdateInfo = updateInfo;
        }

        public TUpdateInfo UpdateInfo { get; }
    }
}
