/*
 * Unit tests for the helper singletons. Each test builds its files in a fresh temp folder from
 * TempDir, so the tests share no files, but they do share singleton state such as the cache, the
 * chosen folders and the event subscribers. Tests that change process-wide state undo it in
 * finally: the GPU test restores PATH and the event test unsubscribes. The GPU test writes a
 * /bin/sh script and sets Unix file modes, so it needs a Unix-like system.
 */
using Newtonsoft.Json;
using Wpf.Ui.Demo.Mvvm.Helpers;
using Xunit;

// CacheManager and MyUtils are singletons over one cache file: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class HelperTests
{
    internal static string TempDir()
    {
        var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public async Task FolderSizeInMegabytesAndFileMd5()
    {
        var dir = TempDir();
        File.WriteAllBytes(Path.Combine(dir, "a.bin"), new byte[1024 * 1024]);
        Directory.CreateDirectory(Path.Combine(dir, "sub"));
        File.WriteAllBytes(Path.Combine(dir, "sub", "b.bin"), new byte[512 * 1024]);

        // Sizes are summed through subfolders and shown in 1048576-byte megabytes with two
        // decimals: 1048576 + 524288 = 1572864 bytes, which is 1.5, shown as "1.50 MB". A missing
        // folder gives an empty string.
        Assert.Equal("1.50 MB", await FolderHelper.GetFormattedDirectorySizeAsync(dir));
        Assert.Equal("", await FolderHelper.GetFormattedDirectorySizeAsync(Path.Combine(dir, "missing")));

        var file = Path.Combine(dir, "abc.txt");
        File.WriteAllText(file, "abc");
        // The expected value is the 32-character lowercase hex MD5 of the three bytes just
        // written.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", FolderHelper.GetMD5HashFromFile(file));
    }

    [Fact]
    public void SafeTensorsRenamedToZipOthersKept()
    {
        var dir = TempDir();
        var model = Path.Combine(dir, "model.safetensors");
        var archive = Path.Combine(dir, "pack.7z");
        File.WriteAllText(model, "x");
        File.WriteAllText(archive, "x");

        // A .safetensors file is renamed in place to .zip and the new path is returned; other
        // extensions are returned unchanged, and a missing file gives null.
        Assert.Equal(Path.Combine(dir, "model.zip"), ZipHelper.RenameSafeTensorsToZip(model));
        Assert.True(File.Exists(Path.Combine(dir, "model.zip")));
        Assert.False(File.Exists(model));
        Assert.Equal(archive, ZipHelper.RenameSafeTensorsToZip(archive));
        Assert.True(File.Exists(archive));
        Assert.Null(ZipHelper.RenameSafeTensorsToZip(Path.Combine(dir, "none.safetensors")));
    }

    [Fact]
    public void SelectionStateKeptInCacheUntilCleared()
    {
        // As ProjectListComp saves and reloads the multi-select state.
        var state = new Dictionary<string, bool> { ["66a0b1c2d3e4f5a6b7c8d907"] = true };
        CacheManager.instance().SaveToCache("HumanSelectedProjects", JsonConvert.SerializeObject(state));
        Assert.Equal(state, CacheManager.instance().Get<Dictionary<string, bool>>("HumanSelectedProjects"));

        CacheManager.instance().SaveToCache("broken", "{not json");
        Assert.Null(CacheManager.instance().Get<Dictionary<string, bool>>("broken"));

        CacheManager.cleaCache();
        Assert.Null(CacheManager.instance().GetFromCache("HumanSelectedProjects"));
        Assert.Null(CacheManager.instance().Get<Dictionary<string, bool>>("HumanSelectedProjects"));
    }

    [Fact]
    public void InstallAndDownloadFoldersKeepFirstExisting()
    {
        var existing = TempDir();
        var missing = Path.Combine(existing, "missing");

        // The argument is a newline-separated list, and the first folder in it that exists is kept
        // and returned; a list where none exists returns null and keeps the earlier choice.
        Assert.Equal(existing, MyUtils.instance().setAiPath(missing + "\n" + existing));
        Assert.Equal(existing, MyUtils.instance().getAiPath());
        Assert.Null(MyUtils.instance().setAiPath(missing));
        Assert.Equal(existing, MyUtils.instance().getAiPath());

        Assert.Equal(existing, MyUtils.instance().setDownLoadPath(existing));
        Assert.Equal(Path.Combine(existing, "a.zip"), MyUtils.instance().getDownLoadPath("a.zip"));
    }

    [Fact]
    public void FindFileInNestedFolders()
    {
        var dir = TempDir();
        var nested = Path.Combine(dir, "a", "b");
        Directory.CreateDirectory(nested);
        File.WriteAllText(Path.Combine(nested, "start.ps1"), "");

        // The search descends through nested folders (two levels here) and returns the full path;
        // a missing file or a missing root gives null.
        Assert.Equal(Path.Combine(nested, "start.ps1"), MyUtils.instance().FindFileInDirectory(dir, "start.ps1"));
        Assert.Null(MyUtils.instance().FindFileInDirectory(dir, "run.bat"));
        Assert.Null(MyUtils.instance().FindFileInDirectory(Path.Combine(dir, "missing"), "start.ps1"));
    }

    [Fact]
    public void DeviceIdentifierIsStableSha256Hex()
    {
        var id = MyUtils.instance().CreateDeviceIdentifier();
        // 64 lowercase hex characters are 32 bytes, the length of a SHA-256 digest, and a second
        // call must give the same value.
        Assert.Matches("^[0-9a-f]{64}$", id);
        Assert.Equal(id, MyUtils.instance().CreateDeviceIdentifier());
    }

    /// <summary>
    /// This turns the callback into a return value, so it relies on GetGPUSAsync calling the
    /// callback before its task completes; otherwise null comes back.
    /// </summary>
    private static async Task<string[]> Gpus()
    {
        string[] gpus = null;
        await NvidiaSmiHelper.instance().GetGPUSAsync(names => gpus = names);
        return gpus;
    }

    [Fact]
    public async Task GpuNamesFromNvidiaSmiElseCpu()
    {
        var bin = TempDir();
        var smi = Path.Combine(bin, "nvidia-smi");
        var oldPath = Environment.GetEnvironmentVariable("PATH");
        try
        {
            File.WriteAllText(smi, "#!/bin/sh\necho 'NVIDIA GeForce RTX 4090'\necho 'NVIDIA A100'\n");
            File.SetUnixFileMode(smi, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            // PATH holds only the temp folder, so this script is the nvidia-smi that gets found,
            // and each line it prints becomes one GPU name.
            Environment.SetEnvironmentVariable("PATH", bin);
            Assert.Equal(new[] { "NVIDIA GeForce RTX 4090", "NVIDIA A100" }, await Gpus());

            // A non-zero exit makes the helper fall back to the single entry CPU.
            File.WriteAllText(smi, "#!/bin/sh\necho 'NVIDIA-SMI has failed'\nexit 9\n");
            Assert.Equal(new[] { "CPU" }, await Gpus());

            // With an empty folder as PATH no nvidia-smi is found, which also gives CPU.
            Environment.SetEnvironmentVariable("PATH", TempDir());
            Assert.Equal(new[] { "CPU" }, await Gpus());
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", oldPath);
        }
    }

    [Fact]
    public void EventsReachSubscribers()
    {
        object refreshed = null;
        var pageMy = 0;
        Action<object> onRefresh = data => refreshed = data;
        Action onPageMy = () => pageMy++;
        EventMgr.instance().onEventRefreshList += onRefresh;
        EventMgr.instance().onPageMy += onPageMy;
        try
        {
            // The emit calls reach the handlers before returning, so the asserts can follow at
            // once.
            EventMgr.instance().emitEventRefreshList("Human");
            EventMgr.instance().emitPageMy();
            Assert.Equal("Human", refreshed);
            Assert.Equal(1, pageMy);
        }
        finally
        {
            EventMgr.instance().onEventRefreshList -= onRefresh;
            EventMgr.instance().onPageMy -= onPageMy;
        }
    }

    [Fact]
    public async Task CommandWithoutPowerShellReportsFalse()
    {
        var done = new TaskCompletionSource<bool>();
        ExcuteFile.ExcuteCmdStr(TempDir(), "Write-Output hi", ok => done.TrySetResult(ok));
        // The callback must report false where PowerShell is absent; WaitAsync throws after 30
        // seconds if no callback comes, so the test fails rather than hangs.
        Assert.False(await done.Task.WaitAsync(TimeSpan.FromSeconds(30)));
    }
}
