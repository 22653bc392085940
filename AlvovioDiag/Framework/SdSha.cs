using System.Text;
using System.Security.Cryptography;

namespace Alvovio.Diag.Framework
{
    public class SdSha
    {
        /// <summary>
        /// Calculate SHA1 hash for given string
        /// </summary>
        /// <param name="s"></param>
        /// <param name="lowercase"></param>
        /// <returns>SHA1 hash string</returns>
        public static string Hash(string s, bool lowercase = true)
        {
            return Hash(s, Encoding.UTF8, lowercase);
        }

        /// <summary>
        /// Calculate SHA1 hash for given string
        /// </summary>
        /// <param name="s"></param>
        /// <param name="encoding"></param>
        /// <param name="lowercase"></param>
        /// <returns>SHA1 hash string</returns>
        public static string Hash(string s, Encoding encoding, bool lowercase = true)
        {
            // hash 
            var sha1 = new SHA1CryptoServiceProvider();
            // The hash depends on the encoding, so the same text hashed under UTF-8 and UTF-16
            // gives different values.
            byte[] hash = sha1.ComputeHash(encoding.GetBytes(s));

            // convert to string
            string hs = ByteArrayToHexString(hash, lowercase);

            // return resulting string
            return hs;
        }

        /// <summary>
        /// Convert single hexadecimal character
        /// </summary>
        private static char HexDigit(int b, bool lowercase)
        {
            // Only the low four bits are used, so the caller can pass the whole byte for the low
            // digit.
            b &= 15;
            if (b >= 10)
            {
                // 10 plus 87 is 'a' and 10 plus 55 is 'A'; 48 maps 0 to '0'.
                b += lowercase ? 87 : 55;
            }
            else
            {
                b += 48;
            }
            return (char)b;
        }

        /// <summary>
        /// Convert byte[] to hex string
        /// </summary>
        /// <param name="arrayToConvert"></param>
        /// <param name="lowercase"></param>
        /// <returns>Resulting string is 2 times length of the input as we need 2 chars for each byte</returns>
        private static string ByteArrayToHexString(byte[] arrayToConvert, bool lowercase)
        {
            int hexlength = arrayToConvert.Length * 2;
            // The capacity is capped at exactly two characters per byte; a SHA-1 hash gives 40
            // characters.
            var sb = new StringBuilder(hexlength, hexlength);
            foreach (byte b in arrayToConvert)
            {
                sb.Append(HexDigit(b >> 4, lowercase));
                sb.Append(HexDigit(b, lowercase));
            }
            return sb.ToString();
        }
    }
}
