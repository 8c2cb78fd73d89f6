/*
 * A MEF-exported helper for editor media uploads. It writes a temporary file when the CEF post
 * data carries file content, reporting whether it did, and later deletes that file.
 */
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using System.ComponentModel.Composition;
using Xilium.CefGlue;
using JalleRio.Windows.Common.Models;

namespace Lorvino.Desktop.Interfaces
{
    [InheritedExport]
    public interface IMediaUploadFileProvider
    {
        bool CreateTemporaryFileIfPostDataContainsFileContent(CefPostData postData, EditorMediaUploadFile file, Lid lid);

        void DeleteTemporaryFileIfAny(EditorMediaUploadFile file, Lid lid);
    }
}
