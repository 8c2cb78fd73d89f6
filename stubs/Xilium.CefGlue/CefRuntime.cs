// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
using System;
using System.Collections.Generic;

namespace Xilium.CefGlue
{
    /// <summary>
    /// The engine's process-wide entry points; its state is kept in managed memory.
    /// </summary>
    public static class CefRuntime
    {
        private const string ProcessTypeSwitch = "type";

        private static readonly object SyncRoot = new object();
        private static readonly List<Tuple<string, string, string, bool>> CrossOriginWhitelist = new List<Tuple<string, string, string, bool>>();

        private static bool loaded;
        private static bool initialized;

        /// <summary>
        /// Loads the engine; there is no native library behind the stand-in, so this only marks it loaded.
        /// </summary>
        public static void Load()
        {
            lock (SyncRoot)
            {
                loaded = true;
            }
        }

        /// <summary>
        /// Runs a subprocess's work: returns -1 for the browser process (no --type= switch), and the
        /// subprocess's exit code (0) otherwise.
        /// </summary>
        public static int ExecuteProcess(CefMainArgs args, CefApp application, IntPtr windowsSandboxInfo)
        {
            LoadIfNeeded();

            CefCommandLine processCommandLine = new CefCommandLine(args.Args);
            if (!processCommandLine.HasSwitch(ProcessTypeSwitch))
            {
                return -1;
            }

            return 0;
        }

        public static void Initialize(CefMainArgs args, CefSettings settings, CefApp application, IntPtr windowsSandboxInfo)
        {
            LoadIfNeeded();

            lock (SyncRoot)
            {
                if (initialized)
                {
                    throw new InvalidOperationException("The CEF runtime is already initialized.");
                }

                CefCommandLine browserCommandLine = new CefCommandLine(args.Args);
                if (application != null)
                {
                    application.BeforeCommandLineProcessing(string.Empty, browserCommandLine);
                }

                initialized = true;
            }
        }

        /// <summary>
        /// Lets pages of sourceOrigin reach targetProtocol://targetDomain (and its subdomains when
        /// allowTargetSubdomains). Returns false when the origin is not an absolute URL, the protocol
        /// is empty, or the runtime is not initialized.
        /// </summary>
        public static bool AddCrossOriginWhitelistEntry(string sourceOrigin, string targetProtocol, string targetDomain, bool allowTargetSubdomains)
        {
            Uri origin;
            if (!Uri.TryCreate(sourceOrigin, UriKind.Absolute, out origin) || string.IsNullOrEmpty(targetProtocol))
            {
                return false;
            }

            lock (SyncRoot)
            {
                if (!initialized)
                {
                    return false;
                }

                Tuple<string, string, string, bool> entry = Tuple.Create(sourceOrigin, targetProtocol, targetDomain ?? string.Empty, allowTargetSubdomains);
                if (!CrossOriginWhitelist.Contains(entry))
                {
                    CrossOriginWhitelist.Add(entry);
                }

                return true;
            }
        }

        /// <summary>
        /// Ends the engine; does nothing when it was not initialized.
        /// </summary>
        public static void Shutdown()
        {
            lock (SyncRoot)
            {
                if (!initialized)
                {
                    return;
                }

                CrossOriginWhitelist.Clear();
                initialized = false;
            }
        }

        /// <summary>
        /// Like the real runtime, the first use loads the engine when Load was not called.
        /// </summary>
        private static void LoadIfNeeded()
        {
            lock (SyncRoot)
            {
                if (!loaded)
                {
                    Load();
                }
            }
        }
    }
}
