using System;
using OnlineService;

namespace Lorvino.Desktop.Tests.Store
{
    /// <summary>
    /// A service of the online-service stand-in that keeps its state in the given folder. A service
    /// reads its folder from the environment once, when it is made, so the variable points there only
    /// while the service is made, under a lock against the tests running beside.
    /// </summary>
    public static class OnlineServiceAt
    {
        private static readonly object EnvironmentLock = new object();

        public static T Folder<T>(string root) where T : new()
        {
            lock (EnvironmentLock)
            {
                string previous = Environment.GetEnvironmentVariable(OnlineServiceFolder.RootVariable);
                Environment.SetEnvironmentVariable(OnlineServiceFolder.RootVariable, root);
                try
                {
                    return new T();
                }
                finally
                {
                    Environment.SetEnvironmentVariable(OnlineServiceFolder.RootVariable, previous);
                }
            }
        }
    }
}
