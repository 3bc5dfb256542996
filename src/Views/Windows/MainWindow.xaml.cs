/*
 * Main window that hands its named XAML parts to shared services: the progress bar to MyUtils, the
 * dialog presenter to the dialog service and the frame to navigation. Selecting a list entry
 * navigates to the page type held in that entry's Tag, and the buttons open other windows through
 * the window provider.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Demo.Mvvm.Helpers;
using Wpf.Ui.Demo.Mvvm.Services;
using Wpf.Ui.Demo.Mvvm.Views.Pages;

namespace Wpf.Ui.Demo.Mvvm.Views.Windows
{
    public partial class MainWindow
    {
        private readonly INavigationService _navigationService;
        private readonly WindowsProviderService _windowsProviderService;

        public MainWindow(
            INavigationService navigationService,
            IContentDialogService contentDialogService,
            WindowsProviderService windowsProviderService
        )
        {
            _navigationService = navigationService;
            _windowsProviderService = windowsProviderService;

            // This must come first, because the named elements used below are only created here.
            InitializeComponent();

            MyUtils.instance().TitleProgressBar = TitleProgressBar;
            contentDialogService.SetContentPresenter(RootContentDialog);
            navigationService.SetNavigationControl(RootFrame);
            // Selecting entry 0 opens the first page through PageList_SelectionChanged; the frame
            // is registered just before this so that navigation has a target.
            PageList.SelectedIndex = 0;
        }

        private void PageList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PageList.SelectedItem is ListBoxItem item)
            {
                _navigationService.Navigate((Type)item.Tag);
            }
        }

        private void OpenAdmin(object sender, RoutedEventArgs e)
        {
            _windowsProviderService.Show<AdminWindow>();
        }

        private void OpenUpload(object sender, RoutedEventArgs e)
        {
            _windowsProviderService.Show<UploadPage>();
        }
    }
}
