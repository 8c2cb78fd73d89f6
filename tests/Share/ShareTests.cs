/*
 * Tests sharing against a folder-backed online service. Service writes account and session JSON
 * files into the world's root and creates a private remote presentation. It then returns a
 * ShareService over the same folder, so view models and assertions see one shared state. Each test
 * drives the share dialog, collaborator list or present dialog view model, then queries the
 * service to confirm what was stored. The first test runs CoreLorvinoShareFunctionality through a
 * dialog displayer fake that opens the real share dialog and records the present-dialog call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.Utils;
using Lorvino.Desktop.Utils.Lorvino;
using Lorvino.Desktop.ViewModels.Dialogs;
using Newtonsoft.Json;
using OnlineService;
using Xunit;

namespace Lorvino.Desktop.Tests.Share
{
    public class ShareTests
    {
        [Fact]
        public async Task SharingPublicly_ChangesPrivacyInTheService_AndPresentOpensThePresentDialog()
        {
            using (var world = new StoreWorld())
            {
                var service = Service(world, out LorvinoDescriptor descriptor);
                async Task<ShareDialogResult> MakePublic(LorvinoDescriptor shared, ShareSection section)
                {
                    var dialog = ShareDialog(world, service);
                    Assert.True(await dialog.InitializeShareDialogAsync(shared, false, section));
                    Assert.Equal(OnlinePrivacyLevels.Private, dialog.SelectedOnlinePrivacy);
                    await dialog.ApplyNewPrivacyAndCopyright(OnlinePrivacyLevels.Public, true);
                    Assert.Equal("https", dialog.CopyLink.Scheme);
                    dialog.Present();
                    return dialog.Result;
                }

                // The share-dialog call runs MakePublic with the descriptor and section it
                // receives. The present-dialog call completes at once with Close, so the flow ends
                // without a real window.
                var displayer = StoreFake.Of<ICoreDialogDisplayer>(fake => fake
                    .Answer("ShowShareDialogInMainWindowAsync", arguments => MakePublic((LorvinoDescriptor)arguments[0], (ShareSection)arguments[1]))
                    .Returns("ShowPresentDialogInMainWindowAsync", Task.FromResult(new PresentDialogResult { Action = PresentDialogUserAction.Close })));
                var share = new CoreLorvinoShareFunctionality(world.Logging, displayer, StoreFake.Of<ILorvinoListViewModel>(), StoreFake.Of<IProductCapabilities>(),
                    world.Counts, null);

                await share.ShareLorvinoAsync(descriptor);

                var information = await service.GetSharingInformationAsync(descriptor.Oid);
                Assert.Equal(OnlinePrivacyLevels.Public, information.Privacy.ToOnlinePrivacyLevel());
                Assert.True(information.Copyright);
                Assert.Equal(DesktopPrivacyLevel.PublicReusable, descriptor.PrivacyLevel);
                // Exactly one present-dialog call was made, and its first argument is the very
                // descriptor that was shared.
                Assert.Same(descriptor, StoreFake.Behind(displayer).CallsOf("ShowPresentDialogInMainWindowAsync").Single()[0]);
            }
        }

        [Fact]
        public async Task PrivacyChangeThatFails_RollsBackAndRaisesTheNetworkErrorTheViewBindsTo()
        {
            using (var world = new StoreWorld())
            {
                var service = Service(world, out LorvinoDescriptor descriptor);
                var dialog = ShareDialog(world, service);
                Assert.True(await dialog.InitializeShareDialogAsync(descriptor, false));
                // Deleting the remote presentation after initialisation makes the next privacy
                // change fail at the service.
                await OnlineServiceAt.Folder<LorvinoService>(world.Root).DeleteRemoteLorvinoAsync(descriptor.Oid);
                var changes = new List<string>();
                // Property names are collected only from here on, so the list holds only changes
                // raised by the failing apply.
                dialog.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);

                await dialog.ApplyNewPrivacyAndCopyright(OnlinePrivacyLevels.Public, true);

                // The selection is back to Private instead of the requested Public.
                Assert.Equal(OnlinePrivacyLevels.Private, dialog.SelectedOnlinePrivacy);
                Assert.True(dialog.IsNetworkErrorVisible);
                Assert.Contains("IsNetworkErrorVisible", changes);
            }
        }

        [Fact]
        public async Task Collaborators_AreInvitedReRoledAndRemoved_AndAnInvalidAddressIsRefused()
        {
            using (var world = new StoreWorld())
            {
                var service = Service(world, out LorvinoDescriptor descriptor);
                var list = await OpenCollaboratorList(world, service, descriptor);

                // An invalid address is refused, and the list still holds only the owner.
                list.UserToAdd = "not an address";
                await list.InviteCollaborator();
                Assert.True(list.EmailIsNotValidErrorMessageVisible);
                Assert.Single(list.CollaboratorItems);

                // This address is in the accounts file with id "user-2", so it is invited as an
                // account holder and the service lists it among the editors.
                list.UserToAdd = "bob@example.com";
                await list.InviteCollaborator();
                var bob = list.CollaboratorItems.Single(item => item.Email == "bob@example.com");
                Assert.True(bob.IsLorvinoUser);
                Assert.Equal(UserId.Create("user-2"), bob.Id);
                Assert.Contains((await service.GetSharingInformationAsync(descriptor.Oid)).Editors, c => c.Email == "bob@example.com");

                // Changing the role to viewer moves the entry to the service's Viewers list.
                await list.ChangeCollaboratorPermissions(bob, ContributionType.viewer);
                Assert.Equal(ContributionType.viewer, bob.ContributionType);
                Assert.Contains((await service.GetSharingInformationAsync(descriptor.Oid)).Viewers, c => c.Email == "bob@example.com");

                await list.RemoveCollaborator(bob);
                var after = await service.GetSharingInformationAsync(descriptor.Oid);
                Assert.DoesNotContain(after.Editors.Concat(after.Viewers), c => c.Email == "bob@example.com");
                // Only the owner is left.
                Assert.Equal(1, list.NumberOfCollaborators);
            }
        }

        [Fact]
        public async Task InviteesWithoutAnAccount_AreBothListedWhenTheListOpensAgain_AndRemovedOneByOne()
        {
            using (var world = new StoreWorld())
            {
                var service = Service(world, out LorvinoDescriptor descriptor);
                var list = await OpenCollaboratorList(world, service, descriptor);
                // Neither address is in the accounts file, so each is listed as someone without an
                // account.
                foreach (string email in new[] { "carl@example.com", "dora@example.com" })
                {
                    list.UserToAdd = email;
                    await list.InviteCollaborator();
                    Assert.False(list.CollaboratorItems.Single(item => item.Email == email).IsLorvinoUser);
                }

                // A fresh list is initialised from the service, so the count of 3 (owner plus both
                // invitees) shows both invitations were stored.
                var reopened = await OpenCollaboratorList(world, service, descriptor);
                Assert.Equal(3, reopened.CollaboratorItems.Count);

                await reopened.RemoveCollaborator(reopened.CollaboratorItems.Single(item => item.Email == "carl@example.com"));
                var after = await service.GetSharingInformationAsync(descriptor.Oid);
                // After one removal, the only non-owner left at the service is the other invitee.
                Assert.Equal("dora@example.com", after.Editors.Concat(after.Viewers).Single(c => !c.IsOwner).Email);
            }
        }

        [Fact]
        public async Task PresentDialog_ShowsTheFollowLink()
        {
            using (var world = new StoreWorld())
            {
                var service = Service(world, out LorvinoDescriptor descriptor);
                // The connection checker reports online; the other dependencies are plain fakes.
                var dialog = new PresentDialogViewModel(StoreFake.Of<ILocalizableViewModelHelper>(), StoreFake.Of<IClipboard>(), service, StoreFake.Of<ILorvinoOpener>(),
                    StoreFake.Of<IConnectionHealthChecker>(fake => fake.Returns("get_IsOnline", true)), StoreFake.Of<IUriNavigator>(), world.Logging);

                await dialog.InitializePresentDialog(descriptor, false, true);

                // The follow link is built from the presentation's Oid followed by "/follow/".
                Assert.Equal("https://lorvino.com/" + descriptor.Oid.Value + "/follow/", dialog.FollowLink.ToString());
                Assert.True(dialog.StartEnabled);
            }
        }

        /// <summary>
        /// Builds the shared service state and gives back a descriptor linked to the new remote
        /// presentation through its Oid.
        /// </summary>
        private static ShareService Service(StoreWorld world, out LorvinoDescriptor descriptor)
        {
            Directory.CreateDirectory(world.Root);
            // Two accounts: the world's own user and a second one with id "user-2", which the
            // collaborator tests invite by address.
            File.WriteAllText(Path.Combine(world.Root, UserService.AccountsFileName), JsonConvert.SerializeObject(new List<AccountRecord>
            {
                new AccountRecord { Email = world.User.UserName, UserId = world.User.UserId.Value, FirstName = "Ada" },
                new AccountRecord { Email = "bob@example.com", UserId = "user-2", FirstName = "Bob" }
            }));
            // One session entry, bound to the world's own user name.
            File.WriteAllText(Path.Combine(world.Root, UserService.SessionsFileName), JsonConvert.SerializeObject(new Dictionary<string, string> { ["s"] = world.User.UserName }));
            // An async method cannot have out parameters, so this blocks on .Result instead of
            // awaiting.
            var remote = OnlineServiceAt.Folder<LorvinoService>(world.Root).CreateRemoteLorvinoAsync("Talk", "1", DesktopPrivacyLevel.Private).Result.Content;
            descriptor = world.SyncedDescriptor("talk", "Talk");
            descriptor.Oid = remote.Oid;
            return OnlineServiceAt.Folder<ShareService>(world.Root);
        }

        private static CoreCollaboratorListViewModel CollaboratorList(StoreWorld world, ShareService service)
        {
            // The contact list store wraps the same service, so contacts and sharing calls see one
            // state.
            return new CoreCollaboratorListViewModel(StoreFake.Of<IConnectionHealthChecker>(), world.ChildWindows, new CoreLorvinoContactListStore(service),
                world.I18n, service, world.Logging, world.Preferences, StoreFake.Of<IDialogDisplayer>());
        }

        private static async Task<CoreCollaboratorListViewModel> OpenCollaboratorList(StoreWorld world, ShareService service, LorvinoDescriptor descriptor)
        {
            var list = CollaboratorList(world, service);
            // The cast reaches the interface's InitializeCollaboratorList, which is fed the
            // service's current sharing information. The assertion requires initialisation to
            // succeed.
            Assert.True(await ((ICollaboratorListViewModel<JalleRio.Windows.Common.Services.Models.Share.SharingInformation>)list)
                .InitializeCollaboratorList(descriptor, false, await service.GetSharingInformationAsync(descriptor.Oid)));
            return list;
        }

        private static CoreShareDialogViewModel ShareDialog(StoreWorld world, ShareService service)
        {
            // Each share dialog gets its own new collaborator list over the same service.
            return new CoreShareDialogViewModel(StoreFake.Of<ILocalizableViewModelHelper>(), service, world.Preferences, StoreFake.Of<IClipboard>(),
                StoreFake.Of<IConnectionHealthChecker>(), world.ChildWindows, world.Logging, StoreFake.Of<IUriNavigator>(), CollaboratorList(world, service),
                StoreFake.Of<ISchedulerHelper>());
        }
    }
}
