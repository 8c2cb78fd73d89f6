using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// Keeps the token of the signed-in user's session on this machine, so the session outlives the program's run.
    /// </summary>
    [InheritedExport]
    public interface IServiceTokenStore
    {
        /// <summary>
        /// The stored session token; null when none is stored.
        /// </summary>
        string SessionToken { get; }

        void StoreSessionToken(string sessionToken);

        void Clear();
    }
}
