using System;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Progress shown while the real progress of an action is not known; disposing it stops it.
    /// </summary>
    public interface IFakeProgress : IDisposable
    {
        void Pause();

        void Resume();
    }
}
