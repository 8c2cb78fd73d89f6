// Namespaces that CoreEditorView and FollowView import without taking a type from them.
namespace JalleRio.Windows.Core.Reporters.Interfaces
{
}

namespace Lorvino.Desktop.Utils.Interfaces
{
}

namespace Xilium.CefGlue.WindowsForms
{
}
