/*
 * Code-behind for a data page that gives its view model a reference back to the page and starts it
 * from the constructor. Its switches save "ComfyuiAutoUpdate" and "ComfyuiExpand" as "on" or "off"
 * in the cache, and the skin switch changes the theme. Clicks open settings or broadcast a list
 * refresh.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Demo.Mvvm.Helpers;
using Wpf.Ui.Demo.Mvvm.Services;
using Wpf.Ui.Demo.Mvvm.ViewModels;
using Wpf.Ui.Demo.Mvvm.Views.Windows;

namespace Wpf.Ui.Demo.Mvvm.Views.Pages
{
    public partial class DataPage : INavigableView<DataViewModel>
    {
        public DataViewModel ViewModel { get; }
        private readonly WindowsProviderService _windowsProviderService;

        public DataPage(DataViewModel viewModel, WindowsProviderService windowsProviderService)
        {
            ViewModel = viewModel;
            _windowsProviderService = windowsProviderService;
            this.DataContext = this;

            InitializeComponent();
            // The view model gets the page only after InitializeComponent, so named controls
            // already exist when it uses them; OnNavigatedTo then runs here, once per constructed
            // page, after that reference is set.
            ViewModel.DataPageUI = this;

            

            ViewModel.OnNavigatedTo();
        }

        private void ToggleSwitch_Checked(object sender, RoutedEventArgs e)
        {
            // Only the cache is written here; unlike the expand switch, the view model is not
            // updated, so this setting takes effect wherever the cache is read.
            CacheManager.instance().SaveToCache("ComfyuiAutoUpdate", "on");
        }

        private void ToggleSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            CacheManager.instance().SaveToCache("ComfyuiAutoUpdate", "off");
        }

        private void Expand_Checked(object sender, RoutedEventArgs e)
        {
            // Uses its own "ComfyuiExpand" key, separate from the "AIExpand" key used by the other
            // pages.
            CacheManager.instance().SaveToCache("ComfyuiExpand", "on");
            ViewModel.IsExpand = true;
        }

        private void Expand_Unchecked(object sender, RoutedEventArgs e)
        {
            CacheManager.instance().SaveToCache("ComfyuiExpand", "off");
            ViewModel.IsExpand = false;
        }

        private void OpenSetting(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Settings opening is handled by the view model.
            ViewModel.OpenSetting();
        }

        /// <summary>
        /// 页面显示时开关与当前主题一致
        /// </summary>
        private void ThemeSwitch_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ((ToggleSwitch)sender).IsChecked = CatalogPageVM.IsLightTheme();
        }

        private void ToggleSwitchSkin_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // This skin switch maps checked to "Light" and unchecked to "Dark", like the theme
            // switches on the other pages.
            ViewModel.OnChangeTheme("Light");
        }

        private void ToggleSwitchSkin_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            ViewModel.OnChangeTheme("Dark");
        }
 

        private void RefreshBtnFun(object sender, MouseButtonEventArgs e)
        {
            // Broadcasts a list refresh with an empty argument.
            EventMgr.instance().emitEventRefreshList("");
         
        }
    }
}
