// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
using System;
using System.Threading;

namespace Xilium.CefGlue
{
    /// <summary>
    /// Lets a handler tell the engine, once, to go on with a request.
    /// </summary>
    public sealed class CefCallback
    {
        private readonly Action onContinue;
        private int used;

        internal CefCallback(Action onContinue)
        {
            this.onContinue = onContinue;
        }

        public void Continue()
        {
            if (Interlocked.Exchange(ref this.used, 1) == 0)
            {
                this.onContinue();
            }
        }
    }
}
