// Namespaces that CoreDialogDisplayer and CoreConflictResolver import without taking a type from them.
namespace JalleRio.Windows.Common.Keyboard
{
}

namespace JalleRio.Windows.Core.Utils.Sync
{
}
