// Namespaces that files of the program import without taking a type from them; declared so those imports resolve.
namespace JalleRio.Windows.Common.Extensions
{
}

namespace JalleRio.Windows.Common.Interfaces.Core
{
}

namespace JalleRio.Windows.Common.Keyboard
{
}

namespace JalleRio.Windows.Common.Models.Log
{
}

namespace JalleRio.Windows.Common.Services.Interfaces.Core
{
}

namespace JalleRio.Windows.Common.Services.Resources
{
}

namespace JalleRio.Windows.Common.Utils.IO
{
}

namespace JalleRio.Windows.Core.Models.Experiment
{
}

namespace JalleRio.Windows.Core.Models.Feature
{
}

namespace JalleRio.Windows.Core.Models.Services.ExportFormat
{
}

namespace JalleRio.Windows.Core.Reporters.Interfaces
{
}

namespace JalleRio.Windows.Core.Utils.Analytics
{
}

namespace JalleRio.Windows.Core.Utils.Logging
{
}

namespace JalleRio.Windows.Core.ViewModels.ViewModels.Feature
{
}

namespace JalleRio.Windows.Desktop.Models.ReactiveExtensions
{
}

namespace Lorvino.Desktop.Builders.Menu
{
}

namespace Lorvino.Desktop.Constants
{
}

namespace Lorvino.Desktop.Extensions
{
}

namespace Lorvino.Desktop.Strings
{
}

namespace Lorvino.Desktop.Utils.Interfaces
{
}

namespace Xilium.CefGlue.WindowsForms
{
}
