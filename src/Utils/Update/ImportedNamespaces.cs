// Namespaces that CoreApplicationUpdater and CoreAutoUpdaterManager import without taking a type from them.
namespace Lorvino.Desktop.Builders.Menu
{
}

namespace Lorvino.Desktop.Constants
{
}

namespace Lorvino.Desktop.Extensions
{
}

namespace JalleRio.Windows.Common.Extensions
{
}

namespace JalleRio.Windows.Common.Interfaces.Core
{
}

namespace JalleRio.Windows.Common.Services.Interfaces.Core
{
}

namespace JalleRio.Windows.Desktop.Models.ReactiveExtensions
{
}
