/*
 * Reports PDF export as unavailable, and both of its operations throw NotSupportedException. MEF
 * exports it under the contract name "IPdfFileExporter".
 */
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces.IO;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using System.ComponentModel.Composition;
using System;

namespace Lorvino.Desktop.Utils.IO {

    [Export("IPdfFileExporter")]
    public class CorePdfFileExporter : LoggingFunctionalityBase, IPdfFileExporter {

		public CorePdfFileExporter(IStructuredLogging structuredLogging) : base(structuredLogging) {
        }

		/// <summary>
		/// Callers should test this flag, which is always false, before calling the members below,
		/// because both of them throw.
		/// </summary>
		public bool IsAvailable {
            get {
                return false;
            }
        }

		public void LogSelectedFromContextMenu(LorvinoDescriptor lorvinoDescriptor) {
            throw new NotSupportedException();
        }

		public void ExportToPdf(LorvinoDescriptor lorvinoDescriptor) {
            throw new NotSupportedException();
        }
    }
}
