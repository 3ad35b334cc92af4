/*
 * Cleans the system temp directory of top-level files named tmp*.tmp, the pattern
 * Path.GetTempFileName uses, whichever process created them.
 */
using System.IO;

namespace Torsalin.Common.IO
{
    public class FileUtils
    {
        /// <summary>
        /// Дополнительная процедура очистки временного каталога
        /// </summary>
        public static void deleteAllTmpFiles()
            {
                try
                {
                    foreach (string file in Directory.GetFiles(Path.GetTempPath(), "tmp*.tmp", SearchOption.TopDirectoryOnly))
                        {
                            // A locked or already removed file is skipped silently so the rest are
                            // still tried; only thread aborts propagate.
                            try
                                {
                                    File.Delete(file);
                                }
                            catch (System.Threading.ThreadAbortException) { throw; }
                            catch (System.Exception) { }
                        }
                }
            catch (System.Threading.ThreadAbortException) { throw; }
            catch (System.Exception) { }
            }
    }
}
