/*
 * Stores editor user settings through the base storage under this class's own fixed file name; the
 * shared creation policy gives every importer one instance.
 */
using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Utils;

namespace Lorvino.Desktop.Utils
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreEditorUserSettingsStorage : EditorUserSettingsStorage
    {
        public CoreEditorUserSettingsStorage(IFileManager fileManager, IUserSettingsService userSettingsService, ISerializationHelper serializationHelper, IUserStoragePathProvider userStoragePathProvider, IUserAuthenticator userAuthenticator) : base(fileManager, userSettingsService, serializationHelper, userStoragePathProvider, userAuthenticator)
        {
        }

        public override string UserSettingsFileName => "flashusersettings.json";
    }
}
