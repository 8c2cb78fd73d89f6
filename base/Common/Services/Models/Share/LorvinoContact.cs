using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Common.Services.Models.Share
{
    /// <summary>
    /// One person of the user's contact list.
    /// </summary>
    public class LorvinoContact
    {
        public UserId Id { get; set; }

        public string Email { get; set; }

        public string Name { get; set; }
    }
}
