/*
 * Code-behind for a page that is its own DataContext, so XAML reaches the view model through the
 * ViewModel property. Its handlers save the expand switch to the cache, pass theme and settings
 * actions to the view model, broadcast a list refresh, and copy and open a share link. The page
 * keeps no state of its own: it lives in the view model and the cache.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Demo.Mvvm.CustomUi;
using Wpf.Ui.Demo.Mvvm.Helpers;
using Wpf.Ui.Demo.Mvvm.ViewModels;

namespace Wpf.Ui.Demo.Mvvm.Views.Pages
{
    public partial class CloudPage : INavigableView<CloudPageVM>
    {
        /// <summary>
        /// Injected view model; because DataContext is the page itself, XAML bindings reach it as
        /// ViewModel.
        /// </summary>
        public CloudPageVM ViewModel { get; }

        public CloudPage(CloudPageVM viewModel)
        {
            ViewModel = viewModel;
            // DataContext is set before InitializeComponent, so bindings created while the XAML
            // loads resolve against this page from the start.
            DataContext = this;

            InitializeComponent();

            
        }

        private void StackPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void Expand_Checked(object sender, RoutedEventArgs e)
        {
            // Writes "on" to the cache before updating the view model; the Dashboard and Human
            // pages write the same "AIExpand" key, so these pages share one stored value.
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
            // Builds the settings dialog on the content presenter held by MyUtils; as async void,
            // no caller awaits this method or sees its exceptions.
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
            // Checked means light and unchecked means dark, matching ThemeSwitch_Loaded; when
            // Loaded changes IsChecked from false to true, this handler runs again with the
            // current theme.
            ViewModel.OnChangeTheme("Light");
        }

        private void ToggleSwitch_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            ViewModel.OnChangeTheme("Dark");
        }

        private void RefreshBtnFun(object sender, MouseButtonEventArgs e)
        {
            // Passes an empty string as the argument; code registered with EventMgr decides what
            // to reload.
            EventMgr.instance().emitEventRefreshList("");
        }

        private void ShowH5(object sender, RoutedEventArgs e)
        {
            try
            {
                // Falls back to GlobalData.h5Url unless CurUser and its shortid are both non-null;
                // for example, shortid "abc" gives ShareHost + "/i/abc".
                string url = GlobalData.h5Url;
                if (HttpUtils.instance().CurUser != null && HttpUtils.instance().CurUser.shortid != null)
                {
                    url = GlobalData.ShareHost + "/i/" + HttpUtils.instance().CurUser.shortid;
                }

                // The link is copied to the clipboard before the browser opens, so it can still be
                // pasted; an exception in either step shows a message box asking the user to try
                // again later.
                Clipboard.SetDataObject(url);
                MyUtils.openWeb(url);
            }
            catch (Exception)
            {
                MessageBox.Show("链接异常，请稍后再试");
            }
        }
    }
}
