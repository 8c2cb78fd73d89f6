/*
 * Exported under the ILorvinoPrivacyFunctionality contract name as a variant with no privacy
 * features. IsAvailable always returns false, and both PrivacySettingAsync and
 * PrivacySettingInEditor throw NotSupportedException on every call, so callers must check
 * IsAvailable before using either operation.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;

namespace Lorvino.Desktop.Utils.Lorvino
{
    [Export("ILorvinoPrivacyFunctionality")]
    public class CoreLorvinoPrivacyFunctionality : LoggingFunctionalityBase, ILorvinoPrivacyFunctionality
    {
        public CoreLorvinoPrivacyFunctionality(IStructuredLogging structuredLogging) : base(structuredLogging)
        {
        }

        public bool IsAvailable => false;

        public Task PrivacySettingAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            throw new NotSupportedException();
        }

        public void PrivacySettingInEditor(LorvinoDescriptor lorvinoDescriptor)
        {
            throw new NotSupportedException();
        }
    }
}
