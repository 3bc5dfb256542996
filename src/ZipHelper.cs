/*
 * Extracts an archive by launching the bundled 7za.exe and reports progress through a callback. It
 * also renames any file not ending in .zip or .7z to a .zip extension. ExtractFile returns right
 * after starting the process, and completion is reported later from the process's Exited event.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

public class ZipHelper
{
    public static void ExtractFile(string sourceFilePath, string destinationFolderPath, Action<double> progressCallback)
    {
        try
        {   
            string coreHome = AppDomain.CurrentDomain.BaseDirectory;
            // 构建7-zip的路径
            string sevenZipPath = Path.Combine(coreHome, "Libs", "7za.exe");
            // The password is passed inline with -p so 7za is given it on the command line.
            string pwd = "<ARCHIVE_PASSWORD>";
            // 设置解压参数
            string arguments = $" x \"{sourceFilePath}\" -o\"{destinationFolderPath}\" -p{pwd}";
            var fileInfo = new FileInfo(sourceFilePath);
            // Size in MB, e.g. 52428800 bytes gives 50.
            double fileSizeMB = (double)fileInfo.Length / 1024 / 1024;
            bool hideWindow = false;
            // Archives under 100 MB run without a console window; larger ones show 7za's own
            // window.
            if (fileSizeMB < 100)
            {
                hideWindow = true;
            }

            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                WorkingDirectory = coreHome,
                FileName = sevenZipPath,
                Arguments = arguments,
                UseShellExecute = false,
                CreateNoWindow = hideWindow,
                RedirectStandardInput = true
            };

            Process process = new Process
            {
                StartInfo = startInfo,
                EnableRaisingEvents = true
            };
            // Reports 100 and disposes the process once 7za exits; the exit code is not checked,
            // so 100 is reported whatever the outcome.
            process.Exited += (sender, e) =>
            {
                progressCallback?.Invoke(100);
                process.Dispose();
                return;
            };
            process.Start();
            //参数 A 代表选择全部（All）选项。
            process.StandardInput.WriteLine("A");
            process.StandardInput.Close();
            // 0.1 only marks that the process started; the method returns without waiting for
            // extraction.
            progressCallback?.Invoke(0.1);
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "解压异常");
            // -1 tells the caller that starting the extraction failed.
            progressCallback?.Invoke(-1);
        }
    }

    /// <summary>
    /// 将.safetensors格式文件的后缀重命名为.zip格式,.7z
    /// </summary>
    /// <param name="sourceFilePath">源文件的完整路径</param>
    /// <returns>重命名后文件的完整路径，如果重命名失败则返回null</returns>
    public static string RenameSafeTensorsToZip(string sourceFilePath)
    {
        // A missing file yields null rather than an exception.
        if (!File.Exists(sourceFilePath)) return null;
        string sourceFileName = Path.GetFileName(sourceFilePath);
        string directory = Path.GetDirectoryName(sourceFilePath);

        // The comparison is case-insensitive, so ".ZIP" or ".7Z" files are left unchanged.
        if (Path.GetExtension(sourceFilePath).ToLower() != ".zip" && Path.GetExtension(sourceFilePath).ToLower() != ".7z")
        {
            // 获取不带后缀的文件名
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(sourceFileName);
            // 拼接新的文件名，使用.zip后缀
            string newFileName = $"{fileNameWithoutExtension}.zip";
            // 拼接新文件的完整路径
            string newFilePath = Path.Combine(directory, newFileName);
            // 执行重命名操作
            File.Move(sourceFilePath, newFilePath);

            return newFilePath;
        }
        else
        {
            Console.WriteLine("文件不是.safetensors后缀，不进行重命名，直接返回。");
            return sourceFilePath;
        }

    }


}
