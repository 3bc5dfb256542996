/*
 * Asks nvidia-smi for GPU names and passes them to a callback, falling back to a single CPU entry.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Wpf.Ui.Demo.Mvvm.Helpers
{
    /// <summary>
    /// 通过 nvidia-smi 获取显卡列表
    /// </summary>
    public class NvidiaSmiHelper
    {
        private static readonly NvidiaSmiHelper _instance = new NvidiaSmiHelper();
        public static NvidiaSmiHelper instance() => _instance;

        /// <summary>
        /// 回调显卡名称；没有 nvidia-smi 或执行失败时为 { "CPU" }
        /// </summary>
        public async Task GetGPUSAsync(Action<string[]> callback)
        {
            // This fallback is kept when nvidia-smi is missing, fails to start, exits with an
            // error or prints nothing.
            string[] gpus = { "CPU" };
            try
            {
                using var process = Process.Start(new ProcessStartInfo
                {
                    FileName = "nvidia-smi",
                    Arguments = "--query-gpu=name --format=csv,noheader",
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true
                });
                // Standard output is read to the end before waiting for exit, so a full pipe
                // buffer cannot stall the child process.
                var output = await process.StandardOutput.ReadToEndAsync();
                await process.WaitForExitAsync();
                // Example: two GPUs print two lines, giving a two-element array with blank lines
                // dropped and whitespace and carriage returns trimmed.
                var names = output.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                if (process.ExitCode == 0 && names.Length > 0)
                {
                    gpus = names;
                }
            }
            catch (Exception) { }
            // The callback is called exactly once, whether or not the query succeeded.
            callback(gpus);
        }
    }
}
