/*
 * Code-behind for a dashboard page with the cloud page's handlers but no share link. The expand
 * switch writes "AIExpand" to the cache and the view model, the theme switch passes "Light" or
 * "Dark", and clicks open settings or broadcast a list refresh. The page is its own DataContext,
 * so XAML binds through ViewModel.
 */
using System.Windows;
using System.Windows.Input;
using Wpf.Ui.Demo.Mvvm.CustomUi;
using Wpf.Ui.Demo.Mvvm.Helpers;
using Wpf.Ui.Demo.Mvvm.ViewModels;

namespace Wpf.Ui.Demo.Mvvm.Views.Pages
{
    
    public partial class DashboardPage : INavigableView<DashboardViewModel>
    {
        public DashboardViewModel ViewModel { get; }

        public DashboardPage(DashboardViewModel viewModel)
        {
            ViewModel = viewModel;
            // DataContext is set before InitializeComponent, so bindings resolve against the page
            // as soon as they are created.
            DataContext = this;

            InitializeComponent();

            
        }

        private void StackPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void Expand_Checked(object sender, RoutedEventArgs e)
        {
            // "AIExpand" is also written by the Cloud and Human pages, so all three share one
            // cached value.
            CacheManager.instance().SaveToCache("AIExpand", "on");
            ViewModel.IsExpand = true;
        }

        private void Expand_Unchecked(object sender, RoutedEventArgs e)
        {
            CacheManager.instance().SaveToCache("AIExpand", "off");
            ViewModel.IsExpand = false;
        }

        public async void OnOpenSettingUi()
        {
            // The settings dialog is hosted on the content presenter from MyUtils; nothing awaits
            // this async void method.
            SettingUi settingUi = new SettingUi(MyUtils.instance().contentDialogService.GetContentPresenter());

            await settingUi.ShowAsync();
        }

        private void OpenSetting(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ViewModel.OpenSetting();
        }

        /// <summary>
        /// 页面显示时开关与当前主题一致
        /// </summary>
        private void ThemeSwitch_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ((ToggleSwitch)sender).IsChecked = CatalogPageVM.IsLightTheme();
        }

        private void ToggleSwitch_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Checked sends "Light" and unchecked sends "Dark", consistent with ThemeSwitch_Loaded
            // checking the switch for a light theme.
            ViewModel.OnChangeTheme("Light");
        }

        private void ToggleSwitch_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            ViewModel.OnChangeTheme("Dark");
        }

        private void RefreshBtnFun(object sender, MouseButtonEventArgs e)
        {
            // Broadcasts a refresh with an empty argument; EventMgr listeners choose what to
            // reload.
            EventMgr.instance().emitEventRefreshList("");
        }

        
    }
}
