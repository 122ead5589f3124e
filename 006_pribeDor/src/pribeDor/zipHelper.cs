/*
 * Adds a zip extraction helper that can replace existing files when asked; the zipHelper class is
 * empty.
 */
namespace pribeDor
{
    class zipHelper
    {
    }
}

namespace pribeDor
{
    using System.IO;
    using System.IO.Compression;

    public static class ZipArchiveExtensions
    {
        /// <summary>
        /// Extracts the zip file into the folder, replacing files that exist when overwrite is set.
        /// </summary>
        public static void ExtractToDirectory(string zipFile, string destination, bool overwrite)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zipFile))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // Each entry's path inside the archive is appended to the destination, which
                    // rebuilds the folder structure stored in the zip.
                    string path = Path.Combine(destination, entry.FullName);
                    // An entry with an empty Name is a folder (its full name ends in a slash), so
                    // only the directory is created.
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        Directory.CreateDirectory(path);
                        continue;
                    }
                    // Creates parent folders for file entries whose folder has no entry of its
                    // own; when overwrite is false, ExtractToFile throws if the file already
                    // exists.
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    entry.ExtractToFile(path, overwrite);
                }
            }
        }
    }
}
