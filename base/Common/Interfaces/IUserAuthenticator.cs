using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Signs the user in and out.
    /// </summary>
    [InheritedExport]
    public interface IUserAuthenticator
    {
    }
}
