/*
 * Transforms text and byte ranges by XORing them with a repeating key built from a password
 * followed by a random salt, so applying the same key twice restores the input. Salt bytes lie in
 * 32..254. The static SaltLength and the most recently generated salt string are shared by every
 * caller. DecodeBytes without a salt therefore only reverses output made with the latest
 * GetNewSalt result.
 */
using System;
using System.Text;

using System.Security.Cryptography;

namespace Common.Security
{
    public class MyCoding
    {
        /// <summary>
        /// MyEncodedFileStream sets this shared value to 8, after which every new salt and
        /// DecodeStringWithBase64 in the process use 8 bytes instead of 16.
        /// </summary>
        public static int SaltLength = 16;
        /// <summary>
        /// Holds only the salt from the latest GetNewSalt call, and the two-argument DecodeBytes
        /// reads it.
        /// </summary>
        private static string LastGetSalt = null;
        public static string GetNewSalt()
        {
            byte[] salt = new byte[SaltLength];
            using (RandomNumberGenerator ri = RandomNumberGenerator.Create())
            {
                for (int i = 0; i < SaltLength; i++)
                {
                    salt[i] = NextSaltByte(ri);
                }
            }
            LastGetSalt = Encoding.Default.GetString(salt);
            return LastGetSalt;
        }
        public static byte[] GetNewSaltBytes()
        {
            byte[] salt = new byte[SaltLength];
            using (RandomNumberGenerator ri = RandomNumberGenerator.Create())
            {
                for (int i = 0; i < SaltLength; i++)
                {
                    salt[i] = NextSaltByte(ri);
                }
            }
            return salt;
        }

        /// <summary>
        /// Rejection sampling: bytes below 32 or equal to 255 are drawn again, so every salt byte
        /// lands in 32..254 with equal chance for each value.
        /// </summary>
        private static byte NextSaltByte(RandomNumberGenerator ri)
        {
            byte[] one = new byte[1];
            do
            {
                ri.GetBytes(one);
            } while (one[0] < 32 || one[0] >= Byte.MaxValue);
            return one[0];
        }

        public static byte[] EncodeString(String Text, String Pwd)
        {
            return EncodeString(Text, Pwd, GetNewSalt());
        }

        public static String DecodeBytes(byte[] Bytes, String Pwd)
        {
            return DecodeBytes(Bytes, Pwd, LastGetSalt);
        }

        /// <summary>
        /// Byte i is XORed with key byte i mod key length; with a 3-byte key, byte 4 uses key byte
        /// 1. An empty Pwd+Salt makes the modulo throw DivideByZeroException.
        /// </summary>
        public static byte[] EncodeString(String Text, String Pwd, String Salt)
        {
            byte[] arr = Encoding.Default.GetBytes(Text);
            byte[] arr_p = Encoding.Default.GetBytes(Pwd+Salt);
            int cnt = 0;
            for (int i = 0; i < Text.Length; i++)
            {
                arr[i] = (Byte)(arr[i] ^ arr_p[cnt++ % arr_p.Length]);
            }
            
            return arr;


        }

        /// <summary>
        /// The raw salt goes in front of the XORed text, and both are Base64-encoded together, so
        /// decoding needs only the password.
        /// </summary>
        public static String EncodeStringWithBase64(String Text, String Pwd)
        {
            byte[] salt = GetNewSaltBytes();
            String S_Salt = Encoding.Default.GetString(salt);
            byte[] arr = EncodeString(Text, Pwd, S_Salt);
            byte[] arr_s= new byte [SaltLength+arr.Length];
            Array.Copy(arr, 0, arr_s, SaltLength, arr.Length);
            Array.Copy(salt, 0, arr_s, 0, SaltLength);
            return Convert.ToBase64String(arr_s);
        }

        /// <summary>
        /// The input must decode to at least SaltLength bytes under the same SaltLength used for
        /// encoding. The payload is shifted left in place, and the array is shrunk to drop the
        /// salt.
        /// </summary>
        public static String DecodeStringWithBase64(String Text, String Pwd)
        {            
            byte[] arr = Convert.FromBase64String(Text);
            byte[] salt = new byte[SaltLength];
            Array.Copy(arr, salt, salt.Length);
            Array.Copy(arr, salt.Length, arr, 0, arr.Length - salt.Length);
            Array.Resize(ref arr, arr.Length - salt.Length);
            return DecodeBytes(arr, Pwd,Encoding.Default.GetString(salt));
        }


        /// <summary>
        /// Bytes is changed in place before it is turned back into a string.
        /// </summary>
        public static String DecodeBytes(byte[] Bytes, String Pwd, String salt)
        {
            byte[] arr_p = Encoding.Default.GetBytes(Pwd + salt);
            int cnt = 0;
            for (int i = 0; i < Bytes.Length; i++)
            {
                Bytes[i] = (Byte)(Bytes[i] ^ arr_p[cnt++ % arr_p.Length]);
            }

            return Encoding.Default.GetString(Bytes);
        }
        /// <summary>
        /// Indices run from start to start+Length and stop at the array end, with the key index
        /// starting at StartSeq. For example, start 2, Length 3, StartSeq 14 and a 15-byte key use
        /// key bytes 14, 0, 1.
        /// </summary>
        public static byte[] DecodeBytesBytes(byte[] Bytes, Int32 start, Int32 Length,byte[] EncText, Int32 StartSeq)
        {
            byte[] arr_p = EncText;
            Int32 cnt = StartSeq;
            for (Int32 i = start; i < Bytes.Length && i < start + Length; i++)
            {
                Bytes[i] = (Byte)(Bytes[i] ^ arr_p[cnt++ % arr_p.Length]);
            }

            return Bytes;
        }
        /// <summary>
        /// Identical to DecodeBytesBytes, because XOR with the same key is its own inverse.
        /// </summary>
        public static byte[] EncodeBytes(byte[] Bytes, Int32 start, Int32 Length, byte[] EncText, Int32 StartSeq)
        {
            byte[] arr_p = EncText;
            Int32 cnt = StartSeq;
            for (Int32 i = start; i < Bytes.Length && i < start + Length; i++)
            {
                Bytes[i] = (Byte)(Bytes[i] ^ arr_p[cnt++ % arr_p.Length]);
            }

            return Bytes;
        }
    }
}
