/*
 * Shared Serilog logger writing log-.txt files in the cache directory, with Serilog adding the day
 * to each file name.
 */
using System.IO;
using Serilog;

namespace Wpf.Ui.Demo.Mvvm.Helpers
{
    /// <summary>
    /// 日志：缓存目录下按天一个文件
    /// </summary>
    public static class MyLogger
    {
        public static readonly ILogger Instance = new LoggerConfiguration()
            .WriteTo.File(Path.Combine(CacheManager.CacheDir, "log-.txt"), rollingInterval: RollingInterval.Day)
            .CreateLogger();
    }
}
