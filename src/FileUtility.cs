using System.IO;
using System.Text;

namespace Lambda
{
    /// <summary>
    /// File access for the save data and logs. Reading a missing file gives null; writing creates
    /// the missing folders first; deleting something that is not there does nothing.
    /// </summary>
    public static class FileUtility
    {
        public static byte[] ReadBytes(string path)
        {
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public static void WriteBytes(string path, byte[] bytes)
        {
            CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }

        public static string ReadText(string path, Encoding encoding)
        {
            return File.Exists(path) ? File.ReadAllText(path, encoding) : null;
        }

        public static void WriteText(string path, string text, Encoding encoding)
        {
            CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text, encoding);
        }

        public static bool IsFileExists(string path)
        {
            return File.Exists(path);
        }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public static void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public static void DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
    }
}
