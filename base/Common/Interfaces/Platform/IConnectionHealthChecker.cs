using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces.Platform
{
    /// <summary>
    /// Tells whether the online service can be reached.
    /// </summary>
    [InheritedExport]
    public interface IConnectionHealthChecker
    {
        bool IsOnline { get; }

        IObservable<bool> StatusChanged { get; }
    }
}
