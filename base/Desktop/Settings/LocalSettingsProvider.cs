/*
 * Serves .NET application settings from one XML file of setting elements, each holding a
 * serialized value under its name attribute. Loading and saving both go through ReadStoredValues,
 * so a save rewrites the whole file with the stored values merged with the new ones, and stored
 * values that no current setting class asks for are kept.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace JalleRio.Windows.Desktop.Settings
{
    /// <summary>
    /// Keeps the application settings in one XML file in a per-user folder of this machine.
    /// </summary>
    public abstract class LocalSettingsProvider : SettingsProvider
    {
        private const string SettingsFileName = "user.settings";

        /// <summary>
        /// ProviderBase rejects a null or empty name, so the type's name is used in its place.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(string.IsNullOrEmpty(name) ? GetType().Name : name, config);
        }

        public virtual string GetAppSettingsPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ApplicationName);
        }

        private string SettingsFilePath => Path.Combine(GetAppSettingsPath(), SettingsFileName);

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            var stored = ReadStoredValues();
            var values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in collection)
            {
                var value = new SettingsPropertyValue(property);
                // A name that is missing from the file leaves SerializedValue unset, so the
                // property falls back to its default value.
                if (stored.TryGetValue(property.Name, out var serializedValue))
                {
                    value.SerializedValue = serializedValue;
                }

                value.IsDirty = false;
                values.Add(value);
            }

            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            var stored = ReadStoredValues();
            foreach (SettingsPropertyValue value in collection)
            {
                // A value that was not serialized as a string becomes null here, and null entries
                // are left out of the written file, so its earlier stored entry is dropped too.
                stored[value.Name] = value.SerializedValue as string;
            }

            // On the first save the folder may not exist yet, and XDocument.Save does not create
            // it.
            Directory.CreateDirectory(GetAppSettingsPath());
            new XDocument(new XElement("settings",
                stored.Where(pair => pair.Value != null).Select(pair => new XElement("setting", new XAttribute("name", pair.Key), pair.Value))))
                .Save(SettingsFilePath);
        }

        private System.Collections.Generic.Dictionary<string, string> ReadStoredValues()
        {
            if (!File.Exists(SettingsFilePath))
            {
                return new System.Collections.Generic.Dictionary<string, string>();
            }

            return XDocument.Load(SettingsFilePath).Root.Elements("setting")
                .ToDictionary(element => (string)element.Attribute("name"), element => element.Value);
        }
    }
}
