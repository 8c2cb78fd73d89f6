// Namespaces that CoreDownloadCommand and CoreUploadCommand import without taking a type from them.
namespace Lorvino.Desktop.Strings
{
}

namespace JalleRio.Windows.Common.Services.Resources
{
}

namespace JalleRio.Windows.Common.Extensions
{
}
