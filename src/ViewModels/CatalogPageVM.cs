/*
 * Shared base for the catalog page view models: an IsExpand flag, opening settings in a content
 * dialog, and applying and saving the theme. The saved Theme value is read again at startup by App
 * and by IsLightTheme.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Wpf.Ui.Appearance;
using Wpf.Ui.Demo.Mvvm.CustomUi;
using Wpf.Ui.Demo.Mvvm.Helpers;

namespace Wpf.Ui.Demo.Mvvm.ViewModels
{
    /// <summary>
    /// 项目列表页（主页、云端、工作流、数字人）共用：展开状态、设置、主题
    /// </summary>
    public partial class CatalogPageVM : ObservableObject
    {
        [ObservableProperty]
        private bool isExpand;

        public async void OpenSetting()
        {
            // Each call builds a new dialog in the presenter of the content dialog service set on
            // MyUtils at startup.
            SettingUi settingUi = new SettingUi(MyUtils.instance().contentDialogService.GetContentPresenter());
            await settingUi.ShowAsync();
        }

        /// <summary>
        /// 切换主题并保存，启动时再次应用
        /// </summary>
        public void OnChangeTheme(string theme)
        {
            ApplyTheme(theme);
            CacheManager.instance().SaveToCache("Theme", theme);
        }

        /// <summary>
        /// 当前主题是否为浅色（主题开关选中为浅色）
        /// </summary>
        public static bool IsLightTheme() => CacheManager.instance().GetFromCache("Theme") != "Dark";

        public static void ApplyTheme(string theme)
        {
            // Only the exact string Dark selects the dark theme; null or any other value gives
            // light.
            ApplicationThemeManager.Apply(theme == "Dark" ? ApplicationTheme.Dark : ApplicationTheme.Light);
        }
    }
}
