using JalleRio.Windows.Common.Logging.Interfaces;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// A presentation's action that logs what the user does with it; the logging is taken for the products'
    /// actions.
    /// </summary>
    public abstract class LoggingFunctionalityBase
    {
        protected LoggingFunctionalityBase(IStructuredLogging structuredLogging)
        {
        }
    }
}
