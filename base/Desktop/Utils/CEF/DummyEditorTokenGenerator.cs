/*
 * Builds the JSON upload token for a file so the editor page's upload and completion calls go to
 * the program's own URLs. Both URLs are format strings filled with the file's id, which lets those
 * requests be matched back to this file.
 */
using JalleRio.Windows.Common.Services.Models.Tokens;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using Newtonsoft.Json;

namespace JalleRio.Windows.Desktop.Utils.CEF
{
    /// <summary>
    /// Points the page's upload calls at the program's own upload URLs for the file.
    /// </summary>
    public class DummyEditorTokenGenerator : IDummyEditorTokenGenerator
    {
        public string GenerateMediaUploadSuccessTokenWithoutConversionJson(EditorMediaUploadFile uploadFile)
        {
            return JsonConvert.SerializeObject(new MediaUploadToken
            {
                UploadUrl = string.Format(AppGeneratedRequestUrls.MediaUploadUrl, uploadFile.Id),
                CompletionToken = new MediaUploadCompletionToken { Url = string.Format(AppGeneratedRequestUrls.MediaUploadSuccessUrl, uploadFile.Id) }
            });
        }
    }
}
