/*
 * Code-behind for a project edit window that stores its view model and makes itself the
 * DataContext; sendData has an internal setter, so only code in the same assembly can assign it.
 */
using System.Windows;
using Wpf.Ui.Demo.Mvvm.Helpers;
using Wpf.Ui.Demo.Mvvm.ViewModels;

namespace Wpf.Ui.Demo.Mvvm.Views.Windows
{
    public partial class ProjectEditWindow
    {
        public ProjectEditWindowVM ViewModel { get; init; }

        public Object sendData { get; internal set; }

        public ProjectEditWindow(
            ProjectEditWindowVM viewModel,
            IPageService pageService,
            INavigationService navigationService
        )
        {
            ViewModel = viewModel;

           
            DataContext = this;

            InitializeComponent();

           
        }

         

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
             
        }

        
    }
}
