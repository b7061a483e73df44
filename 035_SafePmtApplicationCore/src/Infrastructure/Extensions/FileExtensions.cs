/*
 * Copies a stream's full content into a file, creating the directory if needed, and returns the
 * file path.
 */
using System.IO;

namespace SafePmt.Application.Core.Infrastructure.Extensions
{
    public static class FileExtensions
    {
        public static string WriteToDirectory(this Stream stream, string directoryPath, string fileName, bool isOverwrite = false)
        {
            var filePath = Path.Combine(directoryPath, fileName);
            
            if (File.Exists(filePath)) File.Delete(filePath);
            
            if (isOverwrite)
            {
                // When isOverwrite is true, the entire directory and all its contents are
                // replaced, not just the file.
                if (Directory.Exists(directoryPath)) Directory.Delete(directoryPath, true);
                Directory.CreateDirectory(directoryPath);
            }
            else if (!Directory.Exists(directoryPath)) Directory.CreateDirectory(directoryPath);

            using (var fs = File.Create(filePath))
            {
                // Rewinds so that all content is copied; a stream that can't seek throws here.
                stream.Seek(0, SeekOrigin.Begin);
                stream.CopyTo(fs);
            }

            return filePath;
        }
    }
}
