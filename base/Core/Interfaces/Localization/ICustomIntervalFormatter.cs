using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Localization
{
    /// <summary>
    /// Tells how long ago a moment was, in words ("5 minutes ago").
    /// </summary>
    [InheritedExport]
    public interface ICustomIntervalFormatter
    {
        string GetCustomTranslatedIntervalText(DateTime utcTime);
    }
}
