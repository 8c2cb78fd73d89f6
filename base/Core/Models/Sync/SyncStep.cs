namespace JalleRio.Windows.Core.Models.Sync
{
    /// <summary>
    /// The steps of the sync commands, as their log names the step reached.
    /// </summary>
    public enum SyncStep
    {
        VersionCheck,
        NotifyOnlineEditorsAboutTheUpload,
        ReadXml,
        MediaCheck,
        MediaUpload,
        RemoteCreation,
        XmlUpload,
        LocalXmlUpdate,
        ThumbnailUpload,
        FolderUpdate,
        XmlDownload,
        MediaDownload,
        DescriptorUpdate,
        FlvConversion
    }
}
