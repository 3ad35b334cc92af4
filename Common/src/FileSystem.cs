/*
 * Recursively copies a directory tree, creating the destination as needed and overwriting files
 * that already exist there.
 */
using System.IO;

namespace Common
{
    public class FileSystem
    {
        public static void CopyDirectory(string p_src, string p_dst)
        {
            // A trailing separator lets entry names be appended directly; each subdirectory is
            // copied by a recursive call.
            if (p_dst[p_dst.Length - 1] != Path.DirectorySeparatorChar) p_dst += Path.DirectorySeparatorChar;
            if (!Directory.Exists(p_dst)) Directory.CreateDirectory(p_dst);
            string[] fileSystemEntries = Directory.GetFileSystemEntries(p_src);
            foreach (string element in fileSystemEntries)
            {
                if (Directory.Exists(element)) CopyDirectory(element, p_dst + Path.GetFileName(element));
                else File.Copy(element, p_dst + Path.GetFileName(element), true);
            }
        }
    }
}
