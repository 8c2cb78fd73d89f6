using System.Collections.Generic;

namespace JalleRio.Windows.Common.Services.Models.Share
{
    /// <summary>
    /// The people the user has shared with before.
    /// </summary>
    public class LorvinoUserContactList
    {
        public List<LorvinoContact> Contacts { get; set; } = new List<LorvinoContact>();
    }
}
