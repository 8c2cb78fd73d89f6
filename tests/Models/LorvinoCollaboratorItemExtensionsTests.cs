/*
 * Tests the collaborator extensions: masking an email, mapping a sharing collaborator to a list
 * item against the current user id, and updating an item from a share-permission result.
 */
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models.Share;
using JalleRio.Windows.Core.Models;
using Lorvino.Desktop.Models;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.ViewModels.Interfaces;
using Xunit;

namespace Lorvino.Desktop.Tests.Models
{
    public class LorvinoCollaboratorItemExtensionsTests
    {
        /// <summary>
        /// The current user id returned here is the one each mapped item is compared against. The
        /// mapping test gives one collaborator the same id and one a different id.
        /// </summary>
        private static ICoreCollaboratorListViewModel CollaboratorList(string currentUserId)
        {
            return StoreFake.Of<ICoreCollaboratorListViewModel>(fake => fake.Returns("get_CurrentUserId", UserId.Create(currentUserId)));
        }

        [Theory]
        [InlineData("john.doe@mail.com", "j***.***@****.***")]
        [InlineData("j", "j")]
        public void Obfuscate_MasksAllButTheFirstCharacterAndTheSeparators(string email, string expected)
        {
            Assert.Equal(expected, email.Obfuscate());
        }

        [Fact]
        public void ToLorvinoCollaboratorItem_FlagsTheCurrentUserAndMapsTheRole()
        {
            var list = CollaboratorList("42");
            // me is the owner and maps to an editor flagged as the current user. Its empty avatar
            // still leaves the item with a non-empty Avatar. viewer has neither flag and maps to
            // viewer.
            var me = new SharingInformation.LorvinoCollaborator { Id = UserId.Create("42"), Email = "me@mail.com", IsOwner = true, Avatar = "" };
            var viewer = new SharingInformation.LorvinoCollaborator { Id = UserId.Create("7"), Email = "v@mail.com", Name = "Viewer" };

            var myItem = me.ToLorvinoCollaboratorItem(list);
            var viewerItem = viewer.ToLorvinoCollaboratorItem(list);

            Assert.True(myItem.IsCurrentUser);
            Assert.True(myItem.IsOwner);
            Assert.Equal(ContributionType.editor, myItem.ContributionType);
            Assert.False(string.IsNullOrEmpty(myItem.Avatar));
            Assert.False(viewerItem.IsCurrentUser);
            Assert.Equal(ContributionType.viewer, viewerItem.ContributionType);
            Assert.Equal("Viewer", viewerItem.Name);
        }

        [Fact]
        public void UpdateBy_TakesTheNewIdOnlyWhenItIsValid()
        {
            var list = CollaboratorList("1");
            var item = new LorvinoCollaboratorItem(list, "new@mail.com", ContributionType.viewer);

            item.UpdateBy(new SetSharePermissionResult.LorvinoCollaborator { Id = UserId.Create("99"), Name = "New" });

            Assert.Equal(UserId.Create("99"), item.Id);
            Assert.True(item.IsLorvinoUser);
            Assert.False(item.IsInProgress);
            Assert.Equal("New", item.Name);

            // An invalid id leaves the earlier Id in place but clears IsLorvinoUser.
            item.UpdateBy(new SetSharePermissionResult.LorvinoCollaborator { Id = UserId.Invalid, Name = "Invitee" });

            Assert.Equal(UserId.Create("99"), item.Id);
            Assert.False(item.IsLorvinoUser);
            Assert.False(item.IsOwner);
        }
    }
}
