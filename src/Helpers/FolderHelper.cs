/*
 * Two file-system helpers: one totals a folder's file sizes in the background and formats the
 * total as MB or GB text, and the other returns a file's MD5 digest as lowercase hex.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Wpf.Ui.Demo.Mvvm.Helpers
{
    public static class FolderHelper
    {
        /// <summary>
        /// 异步计算文件夹大小
        /// </summary>
        public static async Task<string> GetFormattedDirectorySizeAsync(string folderPath)
        {
            return await Task.Run(() =>
            {
                try
                {
                    if (!Directory.Exists(folderPath)) return "";
                    // All files in every subfolder are summed; an unreadable folder throws and
                    // yields the error text below.
                    long totalSize = Directory.EnumerateFiles(folderPath, "*.*", SearchOption.AllDirectories)
                        .Sum(file => new FileInfo(file).Length);
                    // The threshold is 1 GiB (1073741824 bytes, within int range); for example,
                    // 536870912 bytes gives "512.00 MB" and 3221225472 gives "3.00 GB".
                    if (totalSize < 1024*1024*1024)
                    {
                        var megasize = totalSize / 1024.0 / 1024.0;
                        // An empty folder or zero-byte total returns an empty string rather than
                        // "0.00 MB".
                        if (totalSize <= 0) return "";
                        return $"{megasize:F2} MB";
                    }
                    else
                    {
                        var gigabyte = totalSize / 1024.0 / 1024.0 / 1024.0;
                        return $"{gigabyte:F2} GB";
                    }
                }
                catch (Exception)
                {
                    // Any failure in the size calculation returns a fixed placeholder string.
                    return $"（异常）? GB";
                }
            });
        }

        public static string GetMD5HashFromFile(string fileName)
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(fileName))
                {
                    // BitConverter emits dash-separated uppercase pairs; removing dashes and
                    // lowercasing gives the usual 32-character hex digest.
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
                }
            }
        }
    }
}
