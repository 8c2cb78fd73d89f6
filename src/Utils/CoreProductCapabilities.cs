/*
 * Turns the current user account into three BehaviorSubject streams: upload blocked, creation
 * enabled and multi-license. Callers can read the latest value or subscribe to changes. The
 * preferences storage is both the source of the account and an observable of account changes. Each
 * change runs HandleUserAccountChanged, which pushes new values into all three subjects.
 */
using System;
using System.ComponentModel.Composition;
using System.Reactive.Subjects;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Services.Models;

namespace Lorvino.Desktop.Utils
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreProductCapabilities : IProductCapabilities
    {
        private readonly IPreferencesDataStorage preferencesDataStorage;

        private readonly BehaviorSubject<bool> isUploadBlockedStream;
        private readonly BehaviorSubject<bool> isLorvinoCreationEnabledStream;
        private readonly BehaviorSubject<bool> isMultiLicenseStateStream;

        public CoreProductCapabilities(IPreferencesDataStorage preferencesDataStorage)
        {
            this.preferencesDataStorage = preferencesDataStorage;

            // Every stream starts at false, so reads before the first account update report false.
            this.isUploadBlockedStream = new BehaviorSubject<bool>(false);
            this.isLorvinoCreationEnabledStream = new BehaviorSubject<bool>(false);
            this.isMultiLicenseStateStream = new BehaviorSubject<bool>(false);

            ((IObservable<UserAccount>)preferencesDataStorage).Subscribe(this.HandleUserAccountChanged);
            // Seeds the streams with the account present at construction instead of waiting for
            // the next change.
            this.HandleUserAccountChanged(preferencesDataStorage.UserAccount);
        }

        public bool IsUploadBlocked => this.isUploadBlockedStream.Value;
        public IObservable<bool> IsUploadBlockedChanged => this.isUploadBlockedStream;

        public IObservable<bool> IsLorvinoCreationEnabledChanged => this.isLorvinoCreationEnabledStream;
        public bool IsLorvinoCreationEnabled => this.isLorvinoCreationEnabledStream.Value;

        public bool IsMultiLicenseUser => this.isMultiLicenseStateStream.Value;
        public IObservable<bool> IsMultiLicenseStateChanged => this.isMultiLicenseStateStream;

        /// <summary>
        /// IsCoreUploadBlocked and IsCoreLorvinoCreationEnabled are called on newUserAccount even
        /// when it is null, while Pitch is read through null-conditional access.
        /// </summary>
        public virtual void HandleUserAccountChanged(UserAccount newUserAccount)
        {
            // OnNext always emits, even when the value has not changed, so subscribers may see
            // repeated values.
            this.isUploadBlockedStream.OnNext(newUserAccount.IsCoreUploadBlocked());
            this.isLorvinoCreationEnabledStream.OnNext(newUserAccount.IsCoreLorvinoCreationEnabled());
            // True only when both the account and its Pitch exist and IsEnabled is true; a null at
            // either step gives false.
            this.isMultiLicenseStateStream.OnNext(newUserAccount?.Pitch?.IsEnabled == true);
        }
    }
}
