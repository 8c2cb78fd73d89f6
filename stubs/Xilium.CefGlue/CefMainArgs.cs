// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
using System;

namespace Xilium.CefGlue
{
    /// <summary>
    /// The command-line arguments the process was started with, as handed to the engine.
    /// </summary>
    public sealed class CefMainArgs
    {
        private readonly string[] args;

        public CefMainArgs(string[] args)
        {
            this.args = args == null ? new string[0] : (string[])args.Clone();
        }

        internal string[] Args
        {
            get { return this.args; }
        }
    }
}
