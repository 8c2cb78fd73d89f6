using System.Security.Cryptography;
using System.Text;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Hashes text to a lowercase hexadecimal MD5 digest of its UTF-8 bytes, usable as a file name.
    /// </summary>
    public class HashProvider : IHashProvider
    {
        public string CalculateHash(string value)
        {
            byte[] digest = MD5.HashData(Encoding.UTF8.GetBytes(value ?? string.Empty));
            var builder = new StringBuilder(digest.Length * 2);
            foreach (byte b in digest)
            {
                builder.Append(b.ToString("x2"));
            }

            return builder.ToString();
        }
    }
}
