/*
 * Checks that GetUpdaterFileName returns the last segment of an AppCast's download URL, and null
 * when the AppCast is null or its URL is empty.
 */
using Lorvino.Desktop.Models.Update;
using Xunit;

namespace Lorvino.Desktop.Tests.Models
{
    public class AppCastExtensionsTests
    {
        [Theory]
        [InlineData("https://updates.example/lorvino/LorvinoSetup-5.2.exe", "LorvinoSetup-5.2.exe")]
        public void GetUpdaterFileName_TakesThePartAfterTheLastSeparator(string downloadUrl, string expected)
        {
            var appCast = new AppCast { DownloadUrl = downloadUrl };

            Assert.Equal(expected, appCast.GetUpdaterFileName());
        }

        [Fact]
        public void GetUpdaterFileName_IsNullWithoutADownloadUrl()
        {
            // As an extension method, it can be called on a null reference and returns null
            // instead of throwing.
            Assert.Null(((AppCast)null).GetUpdaterFileName());
            Assert.Null(new AppCast { DownloadUrl = "" }.GetUpdaterFileName());
        }
    }
}
