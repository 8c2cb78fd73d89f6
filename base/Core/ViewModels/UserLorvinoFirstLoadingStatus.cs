/*
 * Holds one progress text for the first loading of the user's presentations; the instance is
 * shared, and setting the text notifies bound views when it changes.
 */
using System.ComponentModel.Composition;
using Caliburn.Micro;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class UserLorvinoFirstLoadingStatus : PropertyChangedBase, IUserLorvinoFirstLoadingStatus
    {
        private string progressText;

        public string ProgressText
        {
            get { return progressText; }
            // Set raises the change notification only when the value differs.
            set { Set(ref progressText, value); }
        }
    }
}
