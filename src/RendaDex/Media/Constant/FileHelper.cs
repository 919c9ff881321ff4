/*
 * Finds the folder of the loaded assembly, creates temp files and deletes files without throwing.
 * GetTempFile returns a path that Path.GetTempFileName has already created as an empty file.
 */
using System.IO;

namespace RendaDex.Media.Constant
{
    /// <summary>
    /// 文件辅助
    /// </summary>
    public static class FileHelper
    {
        /// <summary>程序集所在目录</summary>
        public static string AssemblyFolder
        {
            get { return Path.GetDirectoryName(typeof(FileHelper).Assembly.Location); }
        }

        /// <summary>
        /// 创建一个新的临时文件，返回其路径
        /// </summary>
        public static string GetTempFile()
        {
            return Path.GetTempFileName();
        }

        /// <summary>
        /// 删除文件，失败时不抛出异常
        /// </summary>
        public static bool TryDeleteFile(string path)
        {
            // File.Delete does not throw when the file is missing, so that case returns true; any
            // other failure returns false.
            try
            {
                File.Delete(path);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
