/*
 * Code-behind for a Fluent upload window. Its constructor stores the UploadViewModel and sets the
 * window as DataContext before loading XAML, so bindings go through ViewModel.
 */
using Wpf.Ui.Controls;
using Wpf.Ui.Demo.Mvvm.Helpers;
using Wpf.Ui.Demo.Mvvm.ViewModels;

namespace Wpf.Ui.Demo.Mvvm.Views.Pages;

public partial class UploadPage : FluentWindow, INavigableView<UploadViewModel>
{
    public UploadViewModel ViewModel
    {
        get;
    }

    public UploadPage(UploadViewModel viewModel)
    {
        ViewModel = viewModel;
        DataContext = this;
        InitializeComponent();

    }
}
