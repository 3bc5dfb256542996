/*
 * Starts child processes for project buttons, for a ComfyUI server, and for arbitrary PowerShell
 * text; the process work runs inside Task.Run, so callers get control back before the process
 * starts. RunScriptOrBatchFileAsync finds the button's file under the AI folder or the item's
 * local path. It builds a ProcessStartInfo whose environment is extended by numbered InnerCommands
 * flags, and streams stdout and stderr into the button's console on the WPF dispatcher. It hands
 * progressCallback the running process, and null once it ends or fails. RunComfyUI and
 * ExcuteCmdStr write their script to a randomly named temp .ps1, run it through PowerShell with
 * Bypass, and delete it in the Exited handler.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Serilog;

using CommunityToolkit.Mvvm.Messaging;
using Wpf.Ui.Demo.Mvvm.Models;


namespace Wpf.Ui.Demo.Mvvm.Helpers;

/// <summary>
/// 脚本与程序执行服务
/// </summary>
internal class ExcuteFile
{
    /// <summary>
    /// ExcuteFile 单例实例
    /// </summary>
    public static readonly ExcuteFile instance = new ExcuteFile();

    /// <summary>
    /// 操作 .ps1 文件
    /// </summary>
    public static void RunScriptOrBatchFileAsync(ProjectItem itemData, ButtonInfo buttonInfo, Action<Process> progressCallback = null, string gpu = "0", string port = null)
    {
        // The first search root is the AI folder joined with the item's WorkPath; for example,
        // WorkPath "proj" searches <ai root>\proj for CommandFile.
        var downloadPath = Path.Combine(MyUtils.instance().getAiPath(), itemData.WorkPath);
        var filePath = MyUtils.instance().FindFileInDirectory(downloadPath, buttonInfo.CommandFile);
        // A null or nonexistent result falls back to LocalPath, the install folder set on the
        // settings page.
        if (filePath == null || !File.Exists(filePath)){
           // 如果不存在 就是git项目地址为空 使用上次的安装目录
           if (itemData.LocalPath == null){
                // There is no fallback folder, so the user is told to re-download or reset the
                // path. The callback gets null so the caller can treat the launch as over, and the
                // method returns before any background work starts.
                MessageBox.Show("1.未找到启动文件，请重新下载此项目，请勿关闭解压弹窗，请确保磁盘空间充足。\n2.如果您曾经安装过该项目，请重设安装路径（设置页面）", "提示");
                progressCallback?.Invoke(null);
                return;
           }
           // The fallback result is only checked for null below, not for existence.
           filePath = MyUtils.instance().FindFileInDirectory(itemData.LocalPath, buttonInfo.CommandFile);
        }
        if (filePath == null){
           MessageBox.Show("1.未找到启动文件，请重新下载项目，请勿关闭解压弹窗，请确保磁盘空间充足。\n2.如果您曾经安装过该项目，请重设安装路径（设置页面）", "提示");  
            progressCallback?.Invoke(null);
            return;
        }
        // Everything from here runs on the thread pool, so the UI thread is not blocked by process
        // start-up or output reading.
        Task.Run(() =>
        {
            // The working directory is the folder holding the found file, so relative paths in
            // scripts and the .ai subfolders used below resolve against it.
            string workingDirectory = Path.GetDirectoryName(filePath);
            // Lowercasing lets ".PS1" or ".Bat" match the cases below.
            var extension = Path.GetExtension(filePath).ToLower();

            // UseShellExecute must be false for stream redirection and for the
            // EnvironmentVariables set below to reach the child.
            var startInfo = new ProcessStartInfo
            {
                WorkingDirectory = workingDirectory,
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true
            };
            // The extension picks the runner: .ps1 and unknown extensions go through PowerShell,
            // while .bat and .exe are started directly.
            switch (extension)
            {
                case ".ps1":
                    startInfo.FileName = "powershell.exe";
                    startInfo.RedirectStandardInput = true;
                    break;
                // The batch file gets no redirected stdin, unlike the other runners.
                case ".bat":
                    startInfo.FileName = filePath;
                    startInfo.RedirectStandardInput = false;
                    break;
                case ".exe":
                    startInfo.FileName = filePath;
                    break;
                // Any other extension is also handed to PowerShell as a -File argument below.
                default:
                    startInfo.FileName = "powershell.exe";
                    break;
            }

            string tempFilePath = "";
            if (!string.IsNullOrEmpty(buttonInfo.CommandStr))
            {
                // GetRandomFileName returns something like "k3j9x2ab.q1w"; dropping its extension
                // and adding ".ps1" gives "k3j9x2ab.ps1", which PowerShell accepts for -File.
                tempFilePath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".ps1");
                File.WriteAllText(tempFilePath, buttonInfo.CommandStr);
                // 命令字符串写成的临时脚本总由 PowerShell 运行，.exe/.bat 也一样
                startInfo.FileName = "powershell.exe";
                // -NoProfile skips the user's profile scripts, and Bypass lets the unsigned temp
                // script run. The quotes keep a temp path with spaces intact.
                startInfo.Arguments = $"-NoProfile -ExecutionPolicy Bypass -File \"{tempFilePath}\"";
            }
            else if (startInfo.FileName == "powershell.exe")
            {
                // This runs only with no command string and a PowerShell runner. CommandFile is
                // passed as given, so it resolves against the working directory set above; .exe
                // and .bat targets get no arguments at all.
                startInfo.Arguments = $"-NoProfile -ExecutionPolicy Bypass -File \"{buttonInfo.CommandFile}\"";
            }

            // EnvironmentVariables starts as a copy of this process's environment, so these
            // additions affect only the child. The default gpu "0" limits CUDA to the first
            // device.
            startInfo.EnvironmentVariables["CUDA_VISIBLE_DEVICES"] = gpu;
            startInfo.EnvironmentVariables["inaibox"] = "1";
            // The port variable is set only when the caller supplies one.
            if (port != null)
            {
                startInfo.EnvironmentVariables["port"] = port;
            }
            // Each number in InnerCommands switches on one group of environment changes. Numbers
            // outside 0–6 are ignored, and a repeated number prepends its Path entries again.
            if (buttonInfo.InnerCommands != null && buttonInfo.InnerCommands.Count > 0)
            {
                foreach (var i in buttonInfo.InnerCommands)
                {
                    switch (i)
                    {
                        case 0:
                            // Each line prepends, so the last one ends up first: the resulting
                            // Path reads .ai\Library\bin; .ai\Scripts; .ai\bin; .ai; then the
                            // original Path. Path entries from a flag listed later in
                            // InnerCommands likewise take precedence over earlier ones.
                            startInfo.EnvironmentVariables["Path"] = $"{workingDirectory}\\.ai;" + startInfo.EnvironmentVariables["Path"];
                            startInfo.EnvironmentVariables["Path"] = $"{workingDirectory}\\.ai\\bin;" + startInfo.EnvironmentVariables["Path"];
                            startInfo.EnvironmentVariables["Path"] = $"{workingDirectory}\\.ai\\Scripts;" + startInfo.EnvironmentVariables["Path"];
                            startInfo.EnvironmentVariables["Path"] = $"{workingDirectory}\\.ai\\Library\\bin;" + startInfo.EnvironmentVariables["Path"];
                            break;
                        case 1:
                            startInfo.EnvironmentVariables["Path"] = $"{workingDirectory}\\.ai\\ffmpeg\\bin;" + startInfo.EnvironmentVariables["Path"];
                            break;
                        case 2:
                            // These model and cache locations are redirected under the project's
                            // .ai folder, so downloads stay with the project instead of the user
                            // profile.
                            startInfo.EnvironmentVariables["HF_HOME"] = $"{workingDirectory}/.ai/HF_HOME";
                            startInfo.EnvironmentVariables["MODELSCOPE_CACHE"] = $"{workingDirectory}\\.ai\\MODELSCOPE_CACHE";
                            startInfo.EnvironmentVariables["TORCH_CUDA_CACHE_PATH"] = $"{workingDirectory}\\.ai\\TORCH_CUDA_CACHE_PATH";
                            startInfo.EnvironmentVariables["SENTENCE_TRANSFORMERS_HOME"] = $"{workingDirectory}\\.ai\\SENTENCE_TRANSFORMERS_HOME";
                            startInfo.EnvironmentVariables["TRANSFORMERS_CACHE"] = $"{workingDirectory}\\.ai\\TRANSFORMERS_CACHE";
                            startInfo.EnvironmentVariables["CLIP_CACHE_DIR"] = $"{workingDirectory}\\.ai\\CLIP_CACHE_DIR";
                            startInfo.EnvironmentVariables["TORCH_HOME"] = $"{workingDirectory}\\.ai\\TORCH_HOME";
                            startInfo.EnvironmentVariables["U2NET_HOME"] = $"{workingDirectory}\\.ai\\U2NET_HOME";
                            startInfo.EnvironmentVariables["XDG_CACHE_HOME"] = $"{workingDirectory}\\.ai\\XDG_CACHE_HOME";
                            startInfo.EnvironmentVariables["LOCAL_DIR_USE_SYMLINKS"] = "False";
                            break;
                        case 3:
                            // This points Hugging Face downloads at an alternative endpoint.
                            startInfo.EnvironmentVariables["HF_ENDPOINT"] = "https://hf-mirror.com";
                            break;
                        case 4:
                            startInfo.EnvironmentVariables["XFORMERS_FORCE_DISABLE_TRITON"] = "1";
                            break;
                        case 5:
                            startInfo.EnvironmentVariables["Path"] = $"{workingDirectory}\\.ai\\git\\bin;" + startInfo.EnvironmentVariables["Path"];
                            break;
                        case 6:
                            // Both the node folder and its node_global folder go on Path, with
                            // node_global searched first.
                            startInfo.EnvironmentVariables["Path"] = $"{workingDirectory}\\.ai\\node-v18.19.0-win-x64;" + startInfo.EnvironmentVariables["Path"];
                            startInfo.EnvironmentVariables["Path"] = $"{workingDirectory}\\.ai\\node-v18.19.0-win-x64\\node_global;" + startInfo.EnvironmentVariables["Path"];
                            break;
                    }

                }
            }
            try
            {
                // The handlers are attached before Start so no output line or exit is missed.
                var myProcess = new Process { StartInfo = startInfo };
                myProcess.OutputDataReceived += (sender, e) =>
                {
                    // A null Data marks the end of the stream; both null and empty lines are
                    // dropped.
                    if (!string.IsNullOrEmpty(e.Data))
                    {
                        // Invoke is synchronous, so the reading thread waits for the UI to append
                        // each line, which keeps lines in order. Errors from AddConsoleMessage are
                        // swallowed so output handling continues.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                buttonInfo.AddConsoleMessage(new ConsoleMessage
                                {
                                    Message = e.Data,
                                    Type = "output",
                                    Timestamp = DateTime.Now
                                });
                            }
                            catch (Exception)
                            {

                            }
                        });
                    }
                };
                // Stderr lines follow the same path but are tagged "error" so the console can tell
                // the streams apart.
                myProcess.ErrorDataReceived += (sender, e) =>
                {
                    if (!string.IsNullOrEmpty(e.Data))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                buttonInfo.AddConsoleMessage(new ConsoleMessage
                                {
                                    Message = e.Data,
                                    Type = "error",
                                    Timestamp = DateTime.Now
                                });
                            }
                            catch (Exception)
                            {

                            }

                        });
                    }
                };
                // Exited is raised only when EnableRaisingEvents is true.
                myProcess.EnableRaisingEvents = true;
                // When the child exits, an end marker is added to the console, the temp script is
                // removed, and the callback gets null to signal completion.
                myProcess.Exited += (sender, e) =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        buttonInfo.ConsoleOutput.Add(new ConsoleMessage
                        {
                            Message = "进程已结束",
                            Type = "output",
                            Timestamp = DateTime.Now
                        });
                    });

                    // 清理临时文件
                    try
                    {
                        // The catch also covers runs where no temp script was written.
                        File.Delete(tempFilePath);
                    }
                    catch (Exception) { }

                    // 文件执行完毕，告知用户
                    progressCallback?.Invoke(null);

                };
                myProcess.Start();
                // Asynchronous line reading may begin only after Start. Without it the redirected
                // pipes would not be drained.
                myProcess.BeginOutputReadLine();
                myProcess.BeginErrorReadLine();

                // The PID line is added after Start succeeds, because Id is available only once
                // the process exists.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    buttonInfo.ConsoleOutput.Add(new ConsoleMessage
                    {
                        Message = $"进程已启动 (PID: {myProcess.Id})",
                        Type = "output",
                        Timestamp = DateTime.Now
                    });
                });

                // The caller receives the live process here and null later from Exited, so a
                // non-null value means "running".
                progressCallback?.Invoke(myProcess);
            }
            catch (Exception ex)
            {
                // A start failure is shown in the console as an error line, and the callback gets
                // null as if the process had ended.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    buttonInfo.ConsoleOutput.Add(new ConsoleMessage
                    {
                        Message = "启动失败: " + ex.Message,
                        Type = "error",
                        Timestamp = DateTime.Now
                    });
                });
                progressCallback?.Invoke(null);
            }
        });
    }


    /// <summary>
    /// 运行ComfyUI
    /// </summary>
    public void RunComfyUI(Action<Object> CallBack, string python, string useCUDA, string cuda = "0", string port = "8188")
    {
        // The script and process setup run in the background; the caller learns the outcome only
        // through CallBack.
        Task.Run(() =>
        {
            Process myProcess;
            // The script's $(Get-Location) resolves to this working directory, so python, CUDA,
            // ffmpeg, cmake, git-lfs, hf and ComfyUI are all expected under <ai root>\comfyui.
            var path = Path.Combine(MyUtils.instance().getAiPath(), "comfyui");
            var startInfo = new ProcessStartInfo
            {
                WorkingDirectory = path,
                FileName = "powershell.exe",
                UseShellExecute = false,
                CreateNoWindow = false,
                RedirectStandardInput = true
            };
            // In this verbatim interpolated string, "" yields a literal quote, and {python},
            // {useCUDA} and {port} are filled in by C#, while $Env and $(...) are left for
            // PowerShell. CUDA folders are prepended last, so they come first on Path, ahead of
            // python and the tools.
            string tmp_cmd = @$"
                $Env:PYTHON = ""$(Get-Location)\{python}""
                $Env:PYTHON_BIN = ""$Env:PYTHON\bin""
                $Env:PYTHON_Scripts = ""$Env:PYTHON\Scripts""
                $Env:PYTHON_Library_Bin = ""$Env:PYTHON\Library\bin""
                $Env:Path = ""$Env:PYTHON;$Env:PYTHON_BIN;$Env:PYTHON_Scripts;$Env:PYTHON_Library_Bin;$Env:Path""

                $cudaPath = ""$(Get-Location)\CUDA\{useCUDA}""
                $Env:CUDA_HOME = $cudaPath
                $Env:CUDA_PATH = $cudaPath
                $Env:CUDA_BIN = ""$cudaPath\bin""
                $Env:CUDA_LIB = ""$cudaPath\libnvvp""

                $Env:FFMPEG_PATH = ""$(Get-Location)\ffmpeg\bin""
                $Env:CMAKE_PATH = ""$(Get-Location)\cmake\bin""
                $Env:GIT_PATH = ""$(Get-Location)\git-lfs\bin""
                $Env:Path = ""$Env:FFMPEG_PATH;$Env:CMAKE_PATH;$Env:GIT_PATH;$Env:Path""

                $Env:COMFYUI_PATH = ""$(Get-Location)\ComfyUI"";
                $Env:COMFYUI_MODEL_PATH = ""$(Get-Location)\ComfyUI\models"";

                $Env:HF = ""$(Get-Location)\hf""
                $Env:HF_HOME = ""$Env:HF\HF_HOME""
                $Env:MODELSCOPE_CACHE = ""$Env:HF\MODELSCOPE_CACHE""
                $Env:TORCH_CUDA_CACHE_PATH = ""$Env:HF\TORCH_CUDA_CACHE_PATH""
                $Env:SENTENCE_TRANSFORMERS_HOME = ""$Env:HF\SENTENCE_TRANSFORMERS_HOME""
                $Env:TRANSFORMERS_CACHE = ""$Env:HF\TRANSFORMERS_CACHE""
                $Env:CLIP_CACHE_DIR = ""$Env:HF\CLIP_CACHE_DIR""
                $Env:TORCH_HOME = ""$Env:HF\TORCH_HOME""
                $Env:U2NET_HOME = ""$Env:HF\U2NET_HOME""
                $Env:XDG_CACHE_HOME = ""$Env:HF\XDG_CACHE_HOME""
                $Env:LOCAL_DIR_USE_SYMLINKS = ""False""

                $Env:Path = ""$Env:CUDA_HOME;$Env:CUDA_BIN;$Env:CUDA_LIB;$Env:Path""

                .\{python}\python.exe -s ComfyUI\main.py --windows-standalone-build --enable-cors-header --port {port} ;

                pause
            ";

            // These variables are inherited by the PowerShell process and by the Python server it
            // launches.
            startInfo.EnvironmentVariables["CUDA_VISIBLE_DEVICES"] = cuda;
            startInfo.EnvironmentVariables["inaibox"] = "1";
            // The generated script goes to a uniquely named temp .ps1 so concurrent launches do
            // not overwrite each other.
            string tempFilePath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".ps1");
            File.WriteAllText(tempFilePath, tmp_cmd);
            startInfo.Arguments = $"-NoProfile -ExecutionPolicy Bypass -File \"{tempFilePath}\"";
            try
            {
                myProcess = new Process { StartInfo = startInfo };
                myProcess.EnableRaisingEvents = true;
                // On exit the temp script is deleted and CallBack receives null.
                myProcess.Exited += (sender, e) =>
                {
                    try
                    {
                        // 清理临时文件
                        File.Delete(tempFilePath);
                    }
                    catch (Exception) { }

                    // 文件执行完毕，告知用户
                    myProcess = null;
                    CallBack.Invoke(myProcess);
                };
                myProcess.Start();
                // CallBack first gets the running process and later null from Exited; null also
                // signals a failed start.
                CallBack.Invoke(myProcess);
            }
            catch (Exception ex)
            {
                myProcess = null;
                CallBack.Invoke(myProcess);
            }
        });
    }


    /// <summary>
    /// Runs arbitrary PowerShell text in WorkingDirectory in a visible window without capturing
    /// output. The callback gets true when the process exits, whatever its exit code, and false if
    /// Start throws; a successful start itself is not reported.
    /// </summary>
    public static void ExcuteCmdStr(string WorkingDirectory, string cmdStr, Action<bool> callback) {
        Task.Run(() =>
        {
            Process MyProcess;
            var startInfo = new ProcessStartInfo
            {
                WorkingDirectory = WorkingDirectory,
                FileName = "powershell.exe",
                UseShellExecute = false,
                CreateNoWindow = false,
                RedirectStandardInput = true
            };

            // The command text becomes a temp .ps1 so multi-line scripts run as one file.
            string tempFilePath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".ps1");
            File.WriteAllText(tempFilePath, cmdStr);
            startInfo.Arguments = $"-NoProfile -ExecutionPolicy Bypass -File \"{tempFilePath}\"";
     
            try
            {
                MyProcess = new Process { StartInfo = startInfo };
                MyProcess.EnableRaisingEvents = true;
                MyProcess.Exited += (sender, e) =>
                {
                    try
                    {
                        // 清理临时文件
                        File.Delete(tempFilePath);
                    }
                    catch (Exception) { }

                    // 文件执行完毕，告知用户
                    MyProcess.Dispose();
                    MyProcess = null;
                    callback?.Invoke(true);
                };

                MyProcess.Start();
            }
            catch (Exception ex)
            {
                // A failed start reports false without deleting the temp script.
                MyProcess = null;
                callback?.Invoke(false);
            }
        });
    }

}
