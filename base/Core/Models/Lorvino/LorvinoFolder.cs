namespace JalleRio.Windows.Core.Models.Lorvino
{
    /// <summary>
    /// A folder the user files synced presentations in.
    /// </summary>
    public class LorvinoFolder
    {
        public LorvinoFolder(string fid, string name)
        {
            Fid = fid;
            Name = name ?? string.Empty;
        }

        public string Fid { get; }

        public string Name { get; }
    }
}
