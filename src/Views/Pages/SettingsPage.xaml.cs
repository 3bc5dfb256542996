/*
 * Code-behind for the settings page. Its handlers let the user pick and open the install and
 * download folders, clear the cache after a confirmation, show the terms dialog, and copy the
 * account ID or device ID to the clipboard. Path reads and writes, the dialog presenter and
 * device-ID creation all go through the MyUtils singleton. The constructor fills both path text
 * boxes from it once, and later changes update the boxes only when the setter returns a non-null
 * result. Failures from login or device-ID creation are caught and shown in a message box.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Wpf.Ui.Demo.Mvvm.CustomUi;
using Wpf.Ui.Demo.Mvvm.Helpers;
using Wpf.Ui.Demo.Mvvm.Models;
using Wpf.Ui.Demo.Mvvm.ViewModels;
using MessageBox = System.Windows.MessageBox;

namespace Wpf.Ui.Demo.Mvvm.Views.Pages;

public partial class SettingsPage : Page, INavigableView<SettingsViewModel>
{
    /// <summary>
    /// Holds the user returned by the most recent login in CopyIdButton. It is null before that,
    /// and null again when a login yields no user.
    /// </summary>
    public User CurUser = null;
    public SettingsViewModel ViewModel
    {
        get;
    }

    public SettingsPage(SettingsViewModel viewModel)

    {
        ViewModel = viewModel;
        DataContext = this;
        InitializeComponent();
        // The text boxes are filled once here; afterwards only the Set handlers refresh them.
        InstallPathText.Text = MyUtils.instance().getAiPath();
        DownLoadPathText.Text = MyUtils.instance().getDownLoadPath(null);
    }
    /// <summary>
    /// 打开协议ui
    /// </summary>
    private async Task OpenPrivacyCommandAsync(object sender, RoutedEventArgs e)
    {
        var uiPrivacy = new TermsOfUseContentDialog(MyUtils.instance().contentDialogService.GetContentPresenter());
        await uiPrivacy.ShowAsync();
    }
    private void ClearCacheCommand(object sender, RoutedEventArgs e)
    {
        // Only OK clears the cache; Cancel or closing the box leaves it untouched.
        if (MessageBox.Show("不建议清除，除非你知道自己在干什么！清除后安装记录将丢失，你需要重设安装路径来扫描历史安装项目。", "警告", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
        {
            CacheManager.cleaCache();
        }

    }
    /// <summary>
    /// 复制ID到剪贴板。登录后有效
    /// </summary>
    private async void CopyIdButton(object sender, RoutedEventArgs e)
    {
        try
        {
            // Each click opens the login UI again and overwrites CurUser. A null result copies
            // nothing and shows no message.
            CurUser = await HttpUtils.instance().OpenLoginUi(MyUtils.instance().contentDialogService.GetContentPresenter());
            if (CurUser != null)
            {
                string inviteId = CurUser._id;
                Clipboard.SetText(inviteId);
                MessageBox.Show("我的ID：" + CurUser._id, "复制成功");
            }
        }
        catch (Exception ex)
        {
            // 捕获登录可能出现的异常
            MessageBox.Show(ex.Message, "复制失败");
        }
    }
    /// <summary>
    /// 安装路径设置
    /// </summary>
    private void SetAiPath(object sender, RoutedEventArgs e)
    {
        string preDir = MyUtils.instance().getAiPath();
        OpenFolderDialog dialog = new()
        {
            Multiselect = true,
            InitialDirectory = preDir == null ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) : preDir,

        };
        var ret = dialog.ShowDialog();
        // ShowDialog returns a nullable bool, so both false (cancelled) and null end the handler
        // here.
        if (!ret.GetValueOrDefault())
            return;

        if (dialog.FolderNames.Length == 0)
        {
            return;
        }

        // Multiple selected folders are joined with newlines; for example, picking C:\A and D:\B
        // stores and displays "C:\A\nD:\B".
        preDir = string.Join("\n", dialog.FolderNames);
        var info = MyUtils.instance().setAiPath(preDir);
        //检测安装项目,发送页面变更
        if (info != null)
        {
            // The text box and the page event are updated only when setAiPath returns a non-null
            // result.
            InstallPathText.Text = preDir;
            EventMgr.instance().emitPageMy();
        }
    }
    /// <summary>
    /// 下载路径设置
    /// </summary>
    private void SetDownLoadPath(object sender, RoutedEventArgs e)
    {
        string preDir = MyUtils.instance().getDownLoadPath();
        OpenFolderDialog dialog = new()
        {
            Multiselect = true,
            InitialDirectory = preDir == null ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) : preDir,
        };
        var ret = dialog.ShowDialog();
        if (!ret.GetValueOrDefault())
            return;

        if (dialog.FolderNames.Length == 0)
        {
            return;
        }

        preDir = string.Join("\n", dialog.FolderNames);
        // Unlike the install path, a changed download path updates only the text box and raises no
        // EventMgr event.
        var info = MyUtils.instance().setDownLoadPath(preDir);
        if (info != null)
        {
            DownLoadPathText.Text = preDir;
        }
    }
    /// <summary>
    /// 打开缓存目录
    /// </summary>
    private void OpenCachePath(object sender, RoutedEventArgs e)
    {
        string cachePath = CacheManager.CacheDir;
        // The path is wrapped in quotes so that a folder name containing spaces reaches explorer
        // as a single argument.
        Process.Start("explorer.exe", "\"" + cachePath + "\"");
    }
    private void OpenPrivacy(object sender, RoutedEventArgs e)
    {
        var dg = new TermsOfUseContentDialog(MyUtils.instance().contentDialogService.GetContentPresenter());
        // The task from ShowAsync is not awaited, so this handler returns while the dialog is
        // still open.
        dg.ShowAsync();
    }
    private void CopyDeviceID(object sender, RoutedEventArgs e)
    {
        try
        {
            // Any exception from creating the identifier or setting the clipboard is caught below
            // and shown to the user.
            var deviceID = MyUtils.instance().CreateDeviceIdentifier();
            Clipboard.SetText(deviceID);
            MessageBox.Show(deviceID, "复制设备ID成功");
        }
        catch (Exception ex)
        {
            // 捕获登录可能出现的异常
            MessageBox.Show(ex.Message, "复制失败");
        }
    }
    private void OpenInstallPath(object sender, RoutedEventArgs e)
    {
        string aiPath = MyUtils.instance().getAiPath();
        Process.Start("explorer.exe", "\"" + aiPath + "\"");
    }
    private void OpenDownloadPath(object sender, RoutedEventArgs e)
    {
        string downPath = MyUtils.instance().getDownLoadPath();
        Process.Start("explorer.exe", "\"" + downPath + "\"");

    }
}
