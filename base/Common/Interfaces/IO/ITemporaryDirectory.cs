using System;

namespace JalleRio.Windows.Common.Interfaces.IO
{
    /// <summary>
    /// A directory that exists until it is disposed; handed out by IUserStoragePathProvider, so it is not a container export.
    /// </summary>
    public interface ITemporaryDirectory : IDisposable
    {
        string Path { get; }
    }
}
