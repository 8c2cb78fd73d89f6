// A namespace that CoreEditorView imports without taking a type from it.
namespace JalleRio.Windows.Core.Reporters.Interfaces
{
}
