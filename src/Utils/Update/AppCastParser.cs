/*
 * Turns an appcast XML string into an AppCast for the installed version. It reads the update
 * version from item/version and decides whether this is a major upgrade. That choice selects
 * either the full or the updater changelog, URL and checksum nodes. A major upgrade is forced to
 * Critical; otherwise the type comes from item/updatetype. Any missing node throws XmlException.
 */
using System;
using System.Xml;
using Lorvino.Desktop.Models.Update;
using Lorvino.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils;

namespace Lorvino.Desktop.Utils.Update
{
    public class AppCastParser : IAppCastParser
    {
        public AppCastParser()
        {
        }

        public AppCast Parse(string appCastContent, Version installedVersion)
        {
            if(appCastContent == null)
                return null;

            var appCastXmlDoc = new XmlDocument();
            // With no resolver, the document does not fetch external resources such as DTDs
            // referenced in the content.
            appCastXmlDoc.XmlResolver = null;
            appCastXmlDoc.LoadXmlContent(appCastContent);

            return GetUpdateAppCastInfoFromXml(appCastXmlDoc, installedVersion);
        }

        public virtual AppCast GetUpdateAppCastInfoFromXml(XmlDocument appCastXmlDocument, Version installedVersion)
        {
            var appCast = new AppCast();
            // The Version constructor throws on malformed text such as "abc" or a single number.
            appCast.UpdateVersion = new Version(GetNodeValue(appCastXmlDocument, "version"));
            
            var majorUpgradeNeeded = IsMajorUpgradeRequired(installedVersion, appCast.UpdateVersion);

            appCast.ChangelogUrl = GetNodeValue(appCastXmlDocument, majorUpgradeNeeded ? "fullchangelog" : "updaterchangelog");
            appCast.DownloadUrl = GetNodeValue(appCastXmlDocument, majorUpgradeNeeded ? "fullurl" : "updaterurl");
            appCast.CheckSum = GetNodeValue(appCastXmlDocument, majorUpgradeNeeded ? "fullchecksum" : "updaterchecksum");

            if(majorUpgradeNeeded)
            {
                appCast.UpdateType = UpdateType.Critical;
            }
            else
            {
                int updateType;
                // A non-numeric value leaves updateType at 0, giving (UpdateType)0; the node must
                // still exist, since GetNodeValue throws when it does not.
                int.TryParse(GetNodeValue(appCastXmlDocument,"updatetype"), out updateType);
                appCast.UpdateType = (UpdateType) updateType;
            }
            return appCast;
        }

        public virtual string GetNodeValue(XmlDocument xmlDocument, string nodeName)
        {
            // The relative XPath is evaluated from the document node, so the root element must be
            // item, e.g. <item><version>2.1</version></item>.
            var xmlNode = xmlDocument.SelectSingleNode("item/" + nodeName);
            if (xmlNode == null)
                throw new XmlException(string.Format("Could not find {0} in AppCast.xml",nodeName));
            return xmlNode.InnerText;
        }

        public virtual bool IsMajorUpgradeRequired(Version installedVersion, Version updaterVersion)
        {
            // The && binds tighter than ||. Installed 2.3 against update 2.4 gives true, and 2.9
            // against 3.0 gives true. Against 2.3.9 it gives false, because build and revision are
            // ignored.
            return updaterVersion.Major > installedVersion.Major || updaterVersion.Major == installedVersion.Major && updaterVersion.Minor > installedVersion.Minor;
        }
    }
}
