namespace JalleRio.Windows.Common.Logging.Models.LogFields
{
    /// <summary>
    /// Values of the object field of a structured log entry.
    /// </summary>
    public enum ObjectLogFieldValues
    {
        None,
        AllPrezis,
        CoeditChangesCannotBeUploaded,
        Collaborator,
        Conflict,
        CopyLinkButton,
        CoreShareDialog,
        Dialog,
        Lorvino,
        LorvinoConflict,
        LorvinoUrl,
        OnlinePrivacyLevel,
        PezFile,
        ReusableCheckbox,
        StartDialog,
        Updater,
        pezFile,
        source_share_dialog
    }
}
