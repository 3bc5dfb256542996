/*
 * Code-behind for a list page whose menu items and buttons carry strings in Tag (and in
 * CommandParameter for the run button). The handlers cast these to string and pass them to the
 * view model to open, edit, delete, check or run. Clicking a card outside its buttons opens a
 * dialog for the card's ProjectItem, and two handlers open folders in Explorer. The view model
 * receives the page's list view after InitializeComponent.
 */
using Serilog;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Demo.Mvvm.CustomUi;
using Wpf.Ui.Demo.Mvvm.Helpers;
using Wpf.Ui.Demo.Mvvm.Models;
using Wpf.Ui.Demo.Mvvm.ViewModels;

namespace Wpf.Ui.Demo.Mvvm.Views.Pages
{
    public partial class PageMy : INavigableView<PageMyViewModel>
    {
        public PageMyViewModel ViewModel { get; }

        public PageMy(PageMyViewModel viewModel)
        {
            ViewModel = viewModel;
            DataContext = this;

            InitializeComponent();
            // myListView exists only after InitializeComponent, so this assignment must follow it;
            // the view model then works on the control directly.
            ViewModel.myListView = myListView;
        }

         
        private void OpenPath_Click(object sender, RoutedEventArgs e)
        {
            // The as cast gives null for any sender that is not a Wpf.Ui MenuItem, and the handler
            // then does nothing; a non-string Tag makes the string cast throw.
            Wpf.Ui.Controls.MenuItem menuItem = sender as Wpf.Ui.Controls.MenuItem;
            if (menuItem != null)
            {
                ViewModel.OnOpenPath((string)menuItem.Tag);
            }
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            Wpf.Ui.Controls.MenuItem menuItem = sender as Wpf.Ui.Controls.MenuItem;
            if (menuItem != null)
            {
                ViewModel.EditProject((string)menuItem.Tag);
            }
        }

        private void DeleteProject_Click(object sender, RoutedEventArgs e)
        {
            Wpf.Ui.Controls.MenuItem menuItem = sender as Wpf.Ui.Controls.MenuItem;
            if (menuItem != null)
            {
                ViewModel.OnDelete((string)menuItem.Tag);
            }
        }

        private void OnOpenAiPath(object sender, MouseButtonEventArgs e)
        {
            // Starts explorer.exe with the path from getAiPath as its argument, so the folder
            // opens in an Explorer window.
            string path = MyUtils.instance().getAiPath();

            // 使用Process.Start来打开目录
            Process.Start("explorer.exe", path);
        }

       

        private void OpenAi(object sender, MouseButtonEventArgs e)
        {
            // Unlike OnOpenAiPath above, this handler leaves opening the folder to the view model.
            ViewModel.OnOpenAiPath();
        }

        private void OpenDownload(object sender, MouseButtonEventArgs e)
        {
            // Passes null to getDownLoadPath and opens the returned folder in Explorer.
            string path = MyUtils.instance().getDownLoadPath(null);

            // 使用Process.Start来打开目录
            Process.Start("explorer.exe", path);
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The hyperlink's Tag takes the same CheckEnvs path as the menu item below.
            System.Windows.Documents.Hyperlink hyperlink = sender as System.Windows.Documents.Hyperlink;
            if (hyperlink != null)
            {
                ViewModel.CheckEnvs((string)hyperlink.Tag);
            }
        }

        private void CheckEnvs_Click(object sender, RoutedEventArgs e)
        {
            Wpf.Ui.Controls.MenuItem menuItem = sender as Wpf.Ui.Controls.MenuItem;
            if (menuItem != null)
            {
                ViewModel.CheckEnvs((string)menuItem.Tag);
            }
        }
         

        private void Button_MouseDown(object sender, RoutedEventArgs e)
        {
            Wpf.Ui.Controls.Button button = sender as Wpf.Ui.Controls.Button;
            if (button != null)
            {
                // CommandParameter is the first argument and Tag the second; both must be strings
                // or null, or the cast throws.
                ViewModel.OnRun((string)button.CommandParameter, (string)button.Tag);
            }
        }

        private async void CardControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A mouse press on a Button inside the card bubbles up to here, so returning early
            // stops that button click from also opening the dialog.
            if (e.OriginalSource is Wpf.Ui.Controls.Button)
            {
                return;
            }
            FrameworkElement control = sender as FrameworkElement;
            if (control != null)
            {
                // Only a card whose DataContext is a ProjectItem opens the dialog; any other data
                // context is ignored.
                ProjectItem item = control.DataContext as ProjectItem;
                if (item != null)
                {
                    // The dialog uses the shared content presenter, and the awaited ShowAsync
                    // resumes this async void handler when the dialog finishes.
                    ProjectUi projectUi = new ProjectUi(MyUtils.instance().contentDialogService.GetContentPresenter(), item);

                    await projectUi.ShowAsync();
                }
            }
        }
    }
}
