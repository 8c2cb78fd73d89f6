/*
 * Draws random strings from a fixed alphabet using the cryptographic random number generator. Keys
 * use lowercase letters and digits at a length the caller picks. Presentation hashes are 32
 * lowercase hexadecimal characters, redrawn until they match none of the earlier hashes passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Generates random keys of lowercase letters and digits, and new presentation hashes.
    /// </summary>
    public class KeyGenerator : IKeyGenerator
    {
        private const string KeyCharacters = "abcdefghijklmnopqrstuvwxyz0123456789";
        private const string HashCharacters = "0123456789abcdef";
        private const int LorvinoHashLength = 32;

        public string GenerateRandomKey(int length)
        {
            return GenerateRandomString(KeyCharacters, length);
        }

        public string GenerateNewLorvinoHash(IEnumerable<string> previousHashes)
        {
            // A null list and null entries are ignored. The comparison ignores case, so an earlier
            // hash written in capitals still counts as taken.
            var previous = new HashSet<string>((previousHashes ?? Enumerable.Empty<string>()).Where(hash => hash != null), StringComparer.OrdinalIgnoreCase);
            string hash;
            do
            {
                hash = GenerateRandomString(HashCharacters, LorvinoHashLength);
            }
            while (previous.Contains(hash));

            return hash;
        }

        private static string GenerateRandomString(string characters, int length)
        {
            var result = new char[length];
            for (int i = 0; i < length; i++)
            {
                // GetInt32(n) returns 0 to n-1 uniformly, so each character is equally likely: 36
                // choices per position for keys, 16 for hashes.
                result[i] = characters[RandomNumberGenerator.GetInt32(characters.Length)];
            }

            return new string(result);
        }
    }
}
