/*
 * Keeps a string-to-string store in memory and mirrors it to cache.json in the per-user cache
 * directory. The file is read once when the singleton is created. It is rewritten in full on every
 * SaveToCache or cleaCache call, and all reads and writes lock on the dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Wpf.Ui.Demo.Mvvm.Helpers
{
    /// <summary>
    /// 本地缓存：键值对保存在缓存目录的 cache.json
    /// </summary>
    public class CacheManager
    {
        private static readonly CacheManager _instance = new CacheManager();
        public static CacheManager instance() => _instance;

        /// <summary>
        /// 缓存目录
        /// </summary>
        public static string CacheDir => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), GlobalData.CachePath);

        private readonly string _file = Path.Combine(CacheDir, "cache.json");
        private readonly Dictionary<string, string> _data;

        private CacheManager()
        {
            try
            {
                // A missing, unreadable or malformed file is ignored. JSON null leaves _data null,
                // which the next line also replaces with an empty dictionary.
                _data = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(_file));
            }
            catch (Exception) { }
            _data ??= new Dictionary<string, string>();
        }

        public void SaveToCache(string key, string value)
        {
            lock (_data)
            {
                _data[key] = value;
                Save();
            }
        }

        public string GetFromCache(string key)
        {
            lock (_data)
            {
                return _data.TryGetValue(key, out var value) ? value : null;
            }
        }

        /// <summary>
        /// Values are stored as JSON text. A missing key, or text that does not deserialize into T,
        /// returns default(T).
        /// </summary>
        public T Get<T>(string key)
        {
            try
            {
                var json = GetFromCache(key);
                return json == null ? default : JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception)
            {
                return default;
            }
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        public static void cleaCache()
        {
            // This is static so callers can reset the store without the instance, and clearing
            // also empties cache.json on disk.
            lock (_instance._data)
            {
                _instance._data.Clear();
                _instance.Save();
            }
        }

        private void Save()
        {
            Directory.CreateDirectory(CacheDir);
            File.WriteAllText(_file, JsonConvert.SerializeObject(_data));
        }
    }
}
