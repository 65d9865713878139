using System.IO;

namespace GARRORIO.Common
{
    /// <summary>
    /// Udvidelser til FileInfo.
    /// </summary>
    public static class FileInfoExtensions
    {
        /// <summary>
        /// Læser filens indhold med Functions.ReadFileContent(FileInfo).
        /// </summary>
        public static string ReadFileContent(this FileInfo file)
        {
            return Functions.ReadFileContent(file);
        }
    }
}
