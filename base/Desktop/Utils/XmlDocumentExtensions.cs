using System.Text;
using System.Xml;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Loads XML text that may carry a byte order mark, leading blanks or characters XML does not allow.
    /// </summary>
    public static class XmlDocumentExtensions
    {
        /// <summary>
        /// Drops a leading byte order mark and blanks and every character that XML 1.0 does not
        /// allow, then loads the rest; text that still is not well-formed XML throws XmlException.
        /// </summary>
        public static void LoadNormalizedXmlContent(this XmlDocument xmlDocument, string xmlContent)
        {
            xmlDocument.LoadXml(Normalize(xmlContent));
        }

        /// <summary>
        /// Loads the text without a leading byte order mark; text that is not well-formed XML throws XmlException.
        /// </summary>
        public static void LoadXmlContent(this XmlDocument xmlDocument, string xmlContent)
        {
            xmlDocument.LoadXml(xmlContent.TrimStart('\uFEFF'));
        }

        private static string Normalize(string xmlContent)
        {
            var builder = new StringBuilder(xmlContent.Length);
            var content = xmlContent.TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
            for (int i = 0; i < content.Length; i++)
            {
                var character = content[i];
                if (char.IsHighSurrogate(character) && i + 1 < content.Length && char.IsLowSurrogate(content[i + 1]))
                {
                    builder.Append(character).Append(content[i + 1]);
                    i++;
                }
                else if (XmlConvert.IsXmlChar(character))
                {
                    builder.Append(character);
                }
            }

            return builder.ToString();
        }
    }
}
