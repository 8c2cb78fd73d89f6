using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// What the signed-in account's licences let the user do in this program.
    /// </summary>
    [InheritedExport]
    public interface IProductCapabilities
    {
        bool IsLorvinoCreationEnabled { get; }

        /// <summary>
        /// True when the account holds licences for more than one product; emits on each change.
        /// </summary>
        IObservable<bool> IsMultiLicenseStateChanged { get; }

        /// <summary>
        /// True when the account may not upload presentations, so nothing of it goes online.
        /// </summary>
        bool IsUploadBlocked { get; }

        IObservable<bool> IsUploadBlockedChanged { get; }
    }
}
