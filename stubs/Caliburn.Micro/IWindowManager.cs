// Stand-in for the WPF platform part of Caliburn.Micro; the rest is the served Caliburn.Micro.Core.
using System.Collections.Generic;

namespace Caliburn.Micro
{
    /// <summary>
    /// Shows view models in windows and dialogs.
    /// </summary>
    public interface IWindowManager
    {
        void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null);

        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }
}
