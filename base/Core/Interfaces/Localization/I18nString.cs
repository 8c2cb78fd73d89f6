namespace JalleRio.Windows.Core.Interfaces.Localization
{
    /// <summary>
    /// A piece of user-facing text taken from the string table.
    /// </summary>
    public sealed class I18nString
    {
        public I18nString(string value)
        {
            this.Value = value ?? string.Empty;
        }

        public string Value { get; }

        public override string ToString()
        {
            return this.Value;
        }

        public static implicit operator string(I18nString i18nString)
        {
            return i18nString?.Value;
        }
    }
}
