// Stand-in for MahApps.Metro (the Metro style library for WPF): plain controls and a theme manager, no styling of its own.
using System;

namespace MahApps.Metro
{
    /// <summary>
    /// A named application theme (light or dark base colours): like an accent, the resource dictionary at an address.
    /// </summary>
    public class AppTheme : Accent
    {
        public AppTheme(string name, Uri resourceAddress)
            : base(name, resourceAddress)
        {
        }
    }
}
