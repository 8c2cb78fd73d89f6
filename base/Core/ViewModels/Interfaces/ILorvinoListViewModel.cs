using System.Collections.Generic;
using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The cards of the presentations on the home screen, of which those the current filter and
    /// search let through are shown.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoListViewModel
    {
        /// <summary>
        /// Replaces the cards with one per descriptor.
        /// </summary>
        void LoadLorvinoDescriptors(IEnumerable<LorvinoDescriptor> lorvinoDescriptors);

        /// <summary>
        /// Adds a card for the descriptor as the first one (or moves its card there) and returns it.
        /// </summary>
        ILorvinoCardViewModel InsertLorvinoDescriptorToBeginning(LorvinoDescriptor lorvinoDescriptor);

        void RemoveLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor);
    }
}
