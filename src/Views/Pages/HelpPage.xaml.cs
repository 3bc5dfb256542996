/*
 * Code-behind for a help page that only stores its injected view model and makes itself the
 * DataContext, so XAML binds through ViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Demo.Mvvm.Helpers;
using Wpf.Ui.Demo.Mvvm.ViewModels;

namespace Wpf.Ui.Demo.Mvvm.Views.Pages
{
    public partial class HelpPage : INavigableView<HelpPageViewModel>
    {
        public HelpPageViewModel ViewModel { get; }

        public HelpPage(HelpPageViewModel viewModel)
        {
            ViewModel = viewModel;
            DataContext = this;

            InitializeComponent();
        }

         
    }
}
