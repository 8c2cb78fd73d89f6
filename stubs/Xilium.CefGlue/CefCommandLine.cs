// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
using System;
using System.Collections.Generic;

namespace Xilium.CefGlue
{
    /// <summary>
    /// The switches of a process's command line (`--name` or `--name=value`; a bare `--` ends the switches).
    /// </summary>
    public sealed class CefCommandLine
    {
        private const string SwitchPrefix = "--";

        private readonly Dictionary<string, string> switches = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal CefCommandLine(string[] args)
        {
            foreach (string arg in args)
            {
                if (arg == SwitchPrefix)
                {
                    break;
                }

                // Unlike Chromium's command line on Windows, which also accepts - and / as switch
                // prefixes and keeps non-switch arguments, this stub treats only -- as a prefix
                // and drops every other argument.
                if (arg == null || arg.Length <= SwitchPrefix.Length || !arg.StartsWith(SwitchPrefix, StringComparison.Ordinal))
                {
                    continue;
                }

                string body = arg.Substring(SwitchPrefix.Length);
                int equals = body.IndexOf('=');
                if (equals < 0)
                {
                    this.switches[body] = string.Empty;
                }
                else if (equals > 0)
                {
                    this.switches[body.Substring(0, equals)] = body.Substring(equals + 1);
                }
            }
        }

        public bool HasSwitch(string name)
        {
            return name != null && this.switches.ContainsKey(name);
        }

        public void AppendSwitch(string name)
        {
            this.AppendSwitch(name, string.Empty);
        }

        public void AppendSwitch(string name, string value)
        {
            this.switches[name] = value ?? string.Empty;
        }
    }
}
