/*
 * Converts between strings and byte arrays for a chosen EncodingState. String2byte and Byte2String
 * map each enum value to the matching System.Text.Encoding, with Default and any unlisted value
 * falling back to Encoding.Default. Byte2Byte treats its input as Encoding.Default bytes and
 * re-encodes them into the target encoding. str2byte skips encodings and truncates each character
 * to one byte.
 */
using System.Text;
using CSocketComponents;

namespace Common.Net
{
    public static class UTFConverter
    {
        /// <summary>
        /// Output length always equals str.Length; a null string throws at the Length read.
        /// </summary>
        public static byte[] str2byte(string str)
        {
            int n;
            n = str.Length;
            byte[] aa = new byte[n];
            for (int i = 0; i < n; i++)
            {
                // The cast keeps only the low 8 bits: 'A' (0x41) gives 0x41, while U+0416 gives
                // 0x16.
                aa[i] = (byte)str[i];//筛选出String  str  的ASCII码   
            }
            return aa;
        }
        /// <summary>
        /// Кодирует строку по заданной кодировке в масив байт
        /// </summary>
        /// <param name="message">Строка для кодирования</param>
        /// <param name="EncodingState">Флаг кодировочной страницы</param>
        /// <returns>кодырованый массив байт</returns>
        public static byte[] String2byte(string message, EncodingState EncodingState)
        {
            // Encoding.Default is the ANSI code page on .NET Framework and UTF-8 on .NET Core, so
            // this fallback differs between runtimes.
            switch (EncodingState)
            {
                case EncodingState.ASCII:
                    // Characters outside ASCII become '?' here.
                    return Encoding.ASCII.GetBytes(message);
                case EncodingState.BigEndianUnicode:
                    return Encoding.BigEndianUnicode.GetBytes(message);
                case EncodingState.Unicode:
                    return Encoding.Unicode.GetBytes(message);
                case EncodingState.UTF32:
                    return Encoding.UTF32.GetBytes(message);
                case EncodingState.UTF7:
                    return Encoding.UTF7.GetBytes(message);
                case EncodingState.UTF8:
                    return Encoding.UTF8.GetBytes(message);
                case EncodingState.Default:
                default:
                    return Encoding.Default.GetBytes(message);
            }
        }


        /// <summary>
        /// Input is decoded with Encoding.Default before encoding to the target, so byte counts can
        /// change; Default to Default still returns a new array.
        /// </summary>
        public static byte[] Byte2Byte(byte[] Message, EncodingState EncodingState)
        {
            switch (EncodingState)
            {
                case EncodingState.ASCII:
                    return Encoding.Convert(Encoding.Default, Encoding.ASCII, Message);
                case EncodingState.BigEndianUnicode:
                    return Encoding.Convert(Encoding.Default, Encoding.BigEndianUnicode, Message);
                case EncodingState.Unicode:
                    return Encoding.Convert(Encoding.Default, Encoding.Unicode, Message);
                case EncodingState.UTF32:
                    return Encoding.Convert(Encoding.Default, Encoding.UTF32, Message);
                case EncodingState.UTF7:
                    return  Encoding.Convert(Encoding.Default, Encoding.UTF7, Message);
                case EncodingState.UTF8:
                    return Encoding.Convert(Encoding.Default, Encoding.UTF8, Message);
                case EncodingState.Default:
                default:
                    return Encoding.Convert(Encoding.Default, Encoding.Default, Message);
            }
        }

        /// <summary>
        /// Must be called with the same state used to encode, or the text comes back garbled.
        /// </summary>
        public static string Byte2String(byte[] bytes, EncodingState EncodingState)
        {
            switch (EncodingState)
            {
                case EncodingState.ASCII:
                    return Encoding.ASCII.GetString(bytes);
                case EncodingState.BigEndianUnicode:
                    return Encoding.BigEndianUnicode.GetString(bytes);
                case EncodingState.Unicode:
                    return Encoding.Unicode.GetString(bytes);
                case EncodingState.UTF32:
                    return Encoding.UTF32.GetString(bytes);
                case EncodingState.UTF7:
                    return Encoding.UTF7.GetString(bytes);
                case EncodingState.UTF8:
                    return Encoding.UTF8.GetString(bytes);
                case EncodingState.Default:
                default:
                    return Encoding.Default.GetString(bytes);
            }
        }
    }
}
