using CommunityToolkit.Mvvm.ComponentModel;

namespace Wpf.Ui.Demo.Mvvm.ViewModels
{
    public partial class PreviewWindowVM : ObservableObject
    {
        /// <summary>
        /// 预览视频地址
        /// </summary>
        [ObservableProperty]
        private string posterVideo;
    }
}
