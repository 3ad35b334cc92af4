/*
 * Hashes a string with MD5 over its UTF-8 bytes and renders the digest as the concatenated decimal
 * values of its bytes.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Torsalin.Security
{
    public static class MD5Cryptography
    {
        /// <summary>
        /// MD5-хеширование
        /// </summary>
        /// <param name="intput">текст</param>
        /// <returns>хеш текста в виде десятичных значений байтов</returns>
        public static string Encode(string intput)
        {
            byte[] hash;
            int length;
            using (MD5 md5 = new MD5CryptoServiceProvider())
            {
                 hash = md5.ComputeHash(new System.Text.UTF8Encoding().GetBytes(intput));
                 length = hash.Length;
            }

            String result = null;

            for (int i = 0; i < length; i++)
            {
                // Each byte adds one to three digits with no separator, so bytes 7 and 200 add
                // "7200" and the 16-byte digest gives 16 to 48 characters; starting from null
                // works because concatenation treats null as empty.
                result += hash[i].ToString();
            }
            return result;
        }
    }
}
