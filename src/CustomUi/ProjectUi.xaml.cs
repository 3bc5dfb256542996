/*
 * Content dialog for one project that starts it, stops it, or opens its poster video in a preview
 * window. Start and Stop both go through MyUtils.BootProjectAsync with no explicit button, so the
 * project's first button is used. A null gpu argument stops the project and a non-null one starts
 * it.
 */
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Demo.Mvvm.Helpers;
using Wpf.Ui.Demo.Mvvm.Models;
using Wpf.Ui.Demo.Mvvm.Views.Windows;

namespace Wpf.Ui.Demo.Mvvm.CustomUi
{
    /// <summary>
    /// 项目详情：启动、停止、预览
    /// </summary>
    public partial class ProjectUi : ContentDialog
    {
        private readonly ProjectItem _item;

        public ProjectUi(ContentPresenter contentPresenter, ProjectItem item) : base(contentPresenter)
        {
            _item = item;
            DataContext = item;
            InitializeComponent();
            // The preview button is hidden when the project has no poster video.
            PreviewButton.Visibility = string.IsNullOrEmpty(item.PosterVideo) ? Visibility.Collapsed : Visibility.Visible;
        }

        private async void Start_Click(object sender, RoutedEventArgs e)
        {
            // "0" is passed as the gpu argument, which makes BootProjectAsync start rather than
            // stop.
            await MyUtils.instance().BootProjectAsync(_item, HttpUtils.instance().CurUser, null, "0", null);
        }

        private async void Stop_Click(object sender, RoutedEventArgs e)
        {
            await MyUtils.instance().BootProjectAsync(_item, HttpUtils.instance().CurUser, null, null, null);
        }

        private void Preview_Click(object sender, RoutedEventArgs e)
        {
            // This opens a new PreviewWindow owned by the main window and hands it the video.
            MyUtils.instance().windowsProviderService.Show<PreviewWindow>().onShow(_item.PosterVideo);
        }
    }
}
