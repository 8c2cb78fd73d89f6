using JalleRio.Windows.Core.Interfaces.Platform;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF
{
    /// <summary>
    /// The browser engine of the running program: a derived class configures it once the engine has
    /// started, and the engine is shut down once however many times it is asked.
    /// </summary>
    public abstract class CefRuntimeBase : ICefRuntime
    {
        private readonly object shutDownLock = new object();
        private bool isShutDown;

        public abstract void Initialize();

        public void ShutDownExclusively()
        {
            lock (this.shutDownLock)
            {
                if (this.isShutDown)
                {
                    return;
                }

                this.isShutDown = true;
                CefRuntime.Shutdown();
            }
        }
    }
}
