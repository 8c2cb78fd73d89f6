// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
using System.Collections.Generic;

namespace Xilium.CefGlue
{
    /// <summary>
    /// A frame of a browser. There is no script engine behind the stand-in: the scripts a frame is
    /// asked to run are recorded in order.
    /// </summary>
    public sealed class CefFrame
    {
        private readonly object syncRoot = new object();
        private readonly List<string> executedJavaScript = new List<string>();

        internal CefFrame()
        {
        }

        /// <summary>
        /// The scripts passed to ExecuteJavaScript so far.
        /// </summary>
        public IReadOnlyList<string> ExecutedJavaScript
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.executedJavaScript.ToArray();
                }
            }
        }

        public void ExecuteJavaScript(string code, string url, int line)
        {
            lock (this.syncRoot)
            {
                this.executedJavaScript.Add(code);
            }
        }
    }
}
