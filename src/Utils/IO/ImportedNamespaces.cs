// Namespaces that PezFileExporter and PezFileImporter import without taking a type from them.
namespace JalleRio.Windows.Common.Models.Log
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

namespace JalleRio.Windows.Core.Utils.Analytics
{
}

namespace JalleRio.Windows.Core.Utils.Logging
{
}

namespace JalleRio.Windows.Core.ViewModels.ViewModels.Feature
{
}
