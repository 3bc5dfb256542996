/*
 * Code-behind for the user center page. It hands itself to its UserCenterViewModel, which can then
 * push tab names back through refreshUi. Click handlers read the ProjectItem stored in the clicked
 * element's Tag, and the settings click is delegated to the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Controls;
using Wpf.Ui.Demo.Mvvm.Helpers;
using Wpf.Ui.Demo.Mvvm.Models;
using Wpf.Ui.Demo.Mvvm.ViewModels;

namespace Wpf.Ui.Demo.Mvvm.Views.Pages
{
    /// <summary>
    /// 个人中心页面
    /// </summary>
    public partial class UserCenterPage : Page, INavigableView<UserCenterViewModel>
    {
        public UserCenterViewModel ViewModel
        {
            get;
        }

        public UserCenterPage(UserCenterViewModel viewModel)
        {
            ViewModel = viewModel;
            DataContext = this;
            InitializeComponent();
            // CurUi is assigned before initUi runs, so anything initUi does with CurUi already
            // finds this page. Both calls come after InitializeComponent, so the named controls
            // exist by then.
            ViewModel.CurUi = this;
            ViewModel.initUi();

        }
        /// <summary>
        /// The first name goes to the project list component and the second to the
        /// purchased-projects component; the call order sets them one after the other.
        /// </summary>
        public void refreshUi(string tabName1, string tabName2)
        {
            myProjectListComp.TabName = tabName1;
            MyProjectsBuy.TabName = tabName2;
        }
        /// <summary>
        /// 打开下载器
        /// </summary>
        private void ToDownload(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement item = sender as FrameworkElement;
            if (item == null)
            {
                return;
            }
            // The element's Tag must hold a ProjectItem, or the cast throws InvalidCastException.
            ProjectItem project = (ProjectItem)item.Tag;

        }
        private void ToTutorial(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement item = sender as FrameworkElement;
            if (item == null)
            {
                return;
            }
            ProjectItem project = (ProjectItem)item.Tag;
            // When the project has no tutorial text (null or empty), its Github value is read
            // instead.
            if (string.IsNullOrEmpty(project.Tutorial))
            {
                var tt = project.Github;
            }

        }
        /// <summary>
        /// 取消下载
        /// </summary>
        private void CancelDownload(object sender, RoutedEventArgs e)
        {
            FrameworkElement item = sender as FrameworkElement;
            if (item == null)
            {
                return;
            }
            ProjectItem project = (ProjectItem)item.Tag;

        }
        private void BtnOpenSetting(object sender, MouseButtonEventArgs e)
        {
            // Opening settings is left to the view model rather than handled by the page.
            ViewModel.OnOpenSettingUi();
        }
    }

}
