/*
 * Singleton that holds app-wide references set at startup. It offers helpers for the install and
 * download directories, file lookup, a device id, and starting or stopping projects. Directory
 * choices are stored through CacheManager under AiPath and DownLoadPath, with defaults when unset.
 * BootProjectAsync keeps launched processes in a dictionary keyed by project id. The callback it
 * hands to ExcuteFile fills that dictionary, and a stop empties it, so stopping reaches only
 * processes recorded there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using Wpf.Ui.Demo.Mvvm.Models;
using Wpf.Ui.Demo.Mvvm.Services;

namespace Wpf.Ui.Demo.Mvvm.Helpers
{
    /// <summary>
    /// 路径、启动项目等通用方法
    /// </summary>
    public class MyUtils
    {
        private static readonly MyUtils _instance = new MyUtils();
        public static MyUtils instance() => _instance;

        /// <summary>
        /// 主窗口标题栏进度条
        /// </summary>
        public ProgressBar TitleProgressBar;
        public IContentDialogService contentDialogService;
        public WindowsProviderService windowsProviderService;
        /// <summary>
        /// 页面间传值
        /// </summary>
        public Dictionary<string, object> uiSendData = new Dictionary<string, object>();
        /// <summary>
        /// 启动参数中分享的项目ID
        /// </summary>
        public string shareProjectId;

        /// <summary>
        /// 运行中的项目进程，键为项目 _id
        /// </summary>
        private readonly Dictionary<string, Process> _processes = new Dictionary<string, Process>();

        /// <summary>
        /// 安装目录
        /// </summary>
        public string getAiPath()
        {
            // The default is an AiBox folder under the user's Documents. The directory is created
            // on every call, so callers get an existing path or an exception.
            var path = CacheManager.instance().GetFromCache("AiPath")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "AiBox");
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// paths 可为 "\n" 分隔的多个目录，保存第一个存在的目录并返回，都不存在返回 null
        /// </summary>
        public string setAiPath(string paths)
        {
            return SavePath("AiPath", paths);
        }

        /// <summary>
        /// 下载目录，默认为缓存目录
        /// </summary>
        public string getDownLoadPath(string name = null)
        {
            var path = CacheManager.instance().GetFromCache("DownLoadPath") ?? CacheManager.CacheDir;
            Directory.CreateDirectory(path);
            return name == null ? path : Path.Combine(path, name);
        }

        public string setDownLoadPath(string paths)
        {
            return SavePath("DownLoadPath", paths);
        }

        private static string SavePath(string key, string paths)
        {
            // Example: "D:\a\nE:\b" where only E:\b exists saves and returns E:\b. Null input, or
            // no existing directory, returns null and leaves the stored value unchanged.
            var path = paths?.Split('\n').FirstOrDefault(Directory.Exists);
            if (path != null)
            {
                CacheManager.instance().SaveToCache(key, path);
            }
            return path;
        }

        /// <summary>
        /// 在目录（含子目录）中查找文件，找不到返回 null
        /// </summary>
        public string FindFileInDirectory(string dir, string fileName)
        {
            if (fileName == null || !Directory.Exists(dir)) return null;
            // fileName is used as a search pattern, so wildcards such as *.bat also match.
            // Unreadable subdirectories are skipped, and the first match in enumeration order is
            // returned.
            var options = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true };
            return Directory.EnumerateFiles(dir, fileName, options).FirstOrDefault();
        }

        /// <summary>
        /// 设备ID：本机信息的 SHA-256
        /// </summary>
        public string CreateDeviceIdentifier()
        {
            // The id changes whenever the machine name, user name, processor count or OS version
            // string changes.
            var identity = $"{Environment.MachineName}|{Environment.UserName}|{Environment.ProcessorCount}|{Environment.OSVersion}";
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(identity))).ToLowerInvariant();
        }

        /// <summary>
        /// 用默认浏览器打开
        /// </summary>
        public static void openWeb(string url)
        {
            // UseShellExecute lets the shell open the URL with the default browser instead of
            // looking for an executable by that name.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>
        /// 启动或停止项目：buttonInfo 为空时用第一个按钮；gpu 为空时停止；启动时云端按钮打开网页
        /// </summary>
        public Task BootProjectAsync(ProjectItem project, User user, ButtonInfo buttonInfo, string gpu, string port)
        {
            // A project with no buttons returns here, before the stop branch, so even stopping
            // needs a button.
            var button = buttonInfo ?? project.Buttons?.FirstOrDefault();
            if (button == null) return Task.CompletedTask;

            if (gpu == null)
            {
                Process process;
                lock (_processes)
                {
                    // The entry is removed under the lock and the process is killed outside it.
                    // Kill(true) ends the whole process tree, and a project with no recorded
                    // process is left alone.
                    _processes.Remove(project._id, out process);
                }
                process?.Kill(true);
            }
            else if (!string.IsNullOrEmpty(button.CloudUrl))
            {
                // Cloud buttons start no local process, so nothing is recorded for them.
                openWeb(button.CloudUrl);
            }
            else
            {
                // The callback stores the process it receives under the project id, replacing any
                // earlier one, or removes the entry when it receives null.
                ExcuteFile.RunScriptOrBatchFileAsync(project, button, process =>
                {
                    lock (_processes)
                    {
                        if (process == null)
                            _processes.Remove(project._id);
                        else
                            _processes[project._id] = process;
                    }
                }, gpu, port);
            }
            // The task completes at once without waiting on RunScriptOrBatchFileAsync, so callers
            // resume right after the script is handed off.
            return Task.CompletedTask;
        }
    }
}
