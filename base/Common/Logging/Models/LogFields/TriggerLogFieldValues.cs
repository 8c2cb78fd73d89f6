namespace JalleRio.Windows.Common.Logging.Models.LogFields
{
    /// <summary>
    /// Values of the trigger field of a structured log entry.
    /// </summary>
    public enum TriggerLogFieldValues
    {
        ApplicationStartup,
        Button,
        ButtonClick,
        Click,
        CodeAction,
        CoeditSidebar,
        Desktop,
        DragAndDrop,
        EditorCenter,
        Flash,
        Keyboard,
        LocalLorvino,
        MouseClick,
        Remote,
        System,
        SystemAlertTrigger,
        Timer,
        User,
        UserClick,
        Userinterface,
        drop,
        file,
        user_initiated
    }
}
