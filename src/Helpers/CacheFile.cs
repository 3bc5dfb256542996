/*
 * Downloads remote files such as covers into the cache directory once, and reports whether a local
 * copy exists. Both methods derive the local name from PathOf, so a URL checked with GetCachedPath
 * matches the file written by CacheFileAsync.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Wpf.Ui.Demo.Mvvm.Helpers
{
    /// <summary>
    /// 网络文件（封面）缓存到缓存目录，文件名取 url 的 MD5
    /// </summary>
    public class CacheFile
    {
        private static readonly CacheFile _instance = new CacheFile();
        public static CacheFile instance() => _instance;

        private readonly HttpClient _client = new HttpClient();

        private static string PathOf(string url)
        {
            // The name is the lowercase hex MD5 of the URL's UTF-8 bytes plus its path's
            // extension. A URL whose path ends in cover.png maps to 32 hex characters followed by
            // .png, and a URL without an extension gives just the hash.
            var md5 = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(url))).ToLowerInvariant();
            return Path.Combine(CacheManager.CacheDir, md5 + Path.GetExtension(new Uri(url).AbsolutePath));
        }

        /// <summary>
        /// 已缓存的本地文件，没有则 null
        /// </summary>
        public string GetCachedPath(string url)
        {
            try
            {
                // A null, empty or relative URL makes PathOf throw, which is reported as not
                // cached.
                var path = PathOf(url);
                return File.Exists(path) ? path : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 下载一次；空地址或下载失败都不抛异常
        /// </summary>
        public async Task CacheFileAsync(string url)
        {
            try
            {
                if (string.IsNullOrEmpty(url)) return;
                var path = PathOf(url);
                if (File.Exists(path)) return;
                var bytes = await _client.GetByteArrayAsync(url);
                Directory.CreateDirectory(CacheManager.CacheDir);
                // Writing to a .tmp file and then moving it with overwrite means the final name
                // only appears once the file is complete.
                await File.WriteAllBytesAsync(path + ".tmp", bytes);
                File.Move(path + ".tmp", path, true);
            }
            catch (Exception) { }
        }
    }
}
