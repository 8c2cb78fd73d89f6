using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Fetches from the online service the files the followed page asks for.
    /// </summary>
    [InheritedExport]
    public interface IFlashFollowRequestForwarder : IResourceHandler, IDisposable
    {
    }
}
