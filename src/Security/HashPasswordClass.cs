using System;
using System.Text;
using System.Security.Cryptography;
using System.Security;

namespace JalmeRel.Security
{
    public class HashPasswordClass
    {
        /// <summary>
        /// Hash 加密擴充
        /// </summary>
        public enum Algorithm
        {
            MD5,
            SHA1,
            SHA256,
            SHA384,
            SHA512
        }

        /// <summary>
        /// The stored value is Base64 of hash bytes followed by salt bytes; the algorithm must
        /// match the one used in ComputeHash.
        /// </summary>
        public static bool VerifyHash(string plainText, Algorithm? hashAlgorithm, string hashValue)
        {
            // Convert base64-encoded hash value into a byte array.
            byte[] hashWithSaltBytes = Convert.FromBase64String(hashValue);

            // We must know size of hash (without salt).
            int hashSizeInBits;

            switch (hashAlgorithm)
            {
                case Algorithm.SHA1:
                    hashSizeInBits = 160;
                    break;

                case Algorithm.SHA256:
                    hashSizeInBits = 256;
                    break;

                case Algorithm.SHA384:
                    hashSizeInBits = 384;
                    break;

                case Algorithm.SHA512:
                    hashSizeInBits = 512;
                    break;

                // A null algorithm also falls through to MD5, which matches the default branch in
                // ComputeHash.
                default:      // Must be MD5
                    hashSizeInBits = 128;
                    break;
            }

            // Convert size of hash from bits to bytes.
            int hashSizeInBytes = hashSizeInBits / 8;

            // Make sure that the specified hash value is long enough.
            if (hashWithSaltBytes.Length < hashSizeInBytes)
                return false;

            // Allocate array to hold original salt bytes retrieved from hash.
            byte[] saltBytes = new byte[hashWithSaltBytes.Length - hashSizeInBytes];

            // Copy salt from the end of the hash to the new array.
            for (int i = 0; i < saltBytes.Length; i++)
                saltBytes[i] = hashWithSaltBytes[hashSizeInBytes + i];

            // Compute a new hash string.
            string expectedHashString =
                        ComputeHash(plainText, hashAlgorithm, saltBytes);

            // If the computed hash matches the specified hash,
            // the plain text value must be correct.
            return FixedTimeEquals(hashValue, expectedHashString);
        }

        private static bool FixedTimeEquals(string a, string b)
        {
            if (a == null || b == null)
                return a == b;

            // The lengths are folded into diff so strings of different length never match, while
            // the loop still compares every shared position.
            int diff = a.Length ^ b.Length;
            for (int i = 0; i < a.Length && i < b.Length; i++)
                diff |= a[i] ^ b[i];

            return diff == 0;
        }


        /// <summary>
        /// Hash 加密擴充
        /// </summary>
        public static string ComputeHash(string plainText,
                                         Algorithm? hashAlgorithm, byte[] saltBytes)
        {
            // If salt is not specified, generate it on the fly.
            if (saltBytes == null)
            {
                // Define min and max salt sizes.
                int minSaltSize = 4;
                int maxSaltSize = 8;

                // Initialize a random number generator.
                RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();

                // Generate a random number for the size of the salt.
                byte[] sizeBytes = new byte[1];
                rng.GetBytes(sizeBytes);
                // sizeBytes[0] % 4 gives 0–3, so the salt is 4–7 bytes; maxSaltSize itself is
                // never reached.
                int saltSize = minSaltSize + sizeBytes[0] % (maxSaltSize - minSaltSize);

                // Allocate a byte array, which will hold the salt.
                saltBytes = new byte[saltSize];

                // Fill the salt with cryptographically strong byte values.
                rng.GetNonZeroBytes(saltBytes);
            }

            // Convert plain text into a byte array.
            byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);

            // Allocate array, which will hold plain text and salt.
            byte[] plainTextWithSaltBytes = new byte[plainTextBytes.Length + saltBytes.Length];

            // Copy plain text bytes into resulting array.
            for (int i = 0; i < plainTextBytes.Length; i++)
                plainTextWithSaltBytes[i] = plainTextBytes[i];

            // Append salt bytes to the resulting array.
            for (int i = 0; i < saltBytes.Length; i++)
                plainTextWithSaltBytes[plainTextBytes.Length + i] = saltBytes[i];

            // Because we support multiple hashing algorithms, we must define
            // hash object as a common (abstract) base class. We will specify the
            // actual hashing algorithm class later during object creation.
            HashAlgorithm hash;

            // Initialize appropriate hashing algorithm class.
            switch (hashAlgorithm)
            {
                case Algorithm.SHA1:
                    hash = new SHA1Managed();
                    break;

                case Algorithm.SHA256:
                    hash = new SHA256Managed();
                    break;

                case Algorithm.SHA384:
                    hash = new SHA384Managed();
                    break;

                case Algorithm.SHA512:
                    hash = new SHA512Managed();
                    break;

                default:
                    hash = new MD5CryptoServiceProvider();
                    break;
            }

            // Compute hash value of our plain text with appended salt.
            byte[] hashBytes = hash.ComputeHash(plainTextWithSaltBytes);

            // Create array which will hold hash and original salt bytes.
            byte[] hashWithSaltBytes = new byte[hashBytes.Length + saltBytes.Length];

            // Copy hash bytes into resulting array.
            for (int i = 0; i < hashBytes.Length; i++)
                hashWithSaltBytes[i] = hashBytes[i];

            // Append salt bytes to the result.
            for (int i = 0; i < saltBytes.Length; i++)
                hashWithSaltBytes[hashBytes.Length + i] = saltBytes[i];

            // Convert result into a base64-encoded string.
            string hashValue = Convert.ToBase64String(hashWithSaltBytes);

            // Return the result.
            return hashValue;
        }
    }
}
