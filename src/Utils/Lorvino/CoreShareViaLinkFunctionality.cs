/*
 * Exported under the ILorvinoShareViaLinkFunctionality contract name as a variant with no link
 * sharing. IsAvailable always returns false. ShareViaLinkAsync, ShareViaLinkInEditor and
 * ShowDetails each throw NotSupportedException on every call, so callers must check IsAvailable
 * before using any of them.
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
    [Export("ILorvinoShareViaLinkFunctionality")]
    public class CoreShareViaLinkFunctionality : LoggingFunctionalityBase, ILorvinoShareViaLinkFunctionality
    {
        public CoreShareViaLinkFunctionality(IStructuredLogging structuredLogging) : base(structuredLogging)
        {
        }

        public bool IsAvailable => false;

        public Task ShareViaLinkAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            throw new NotSupportedException();
        }

        public void ShareViaLinkInEditor(LorvinoDescriptor lorvinoDescriptor)
        {
            throw new NotSupportedException();
        }

        public void ShowDetails(LorvinoDescriptor descriptor)
        {
            throw new NotSupportedException();
        }
    }
}
