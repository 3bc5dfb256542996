/*
 * Code-behind for a Fluent window bound to an AdminViewModel. It exposes the view model to XAML
 * bindings and reads the ProjectItem attached to a clicked element.
 */
using System.Windows;
using Wpf.Ui.Controls;
using Wpf.Ui.Demo.Mvvm.Models;
using Wpf.Ui.Demo.Mvvm.ViewModels;

namespace Wpf.Ui.Demo.Mvvm.Views.Pages;

public partial class AdminWindow : FluentWindow, INavigableView<AdminViewModel>
{
    public AdminViewModel ViewModel
    {
        get;
    }

    public AdminWindow(AdminViewModel viewModel)
    {
        ViewModel = viewModel;
        // The window itself is the DataContext, so XAML bindings reach the view model through the
        // ViewModel property; it is set before InitializeComponent so bindings built while loading
        // already see it.
        DataContext = this;
        InitializeComponent();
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
        // This cast expects the element's Tag to hold a ProjectItem. Any other non-null Tag throws
        // InvalidCastException.
        ProjectItem project = (ProjectItem)item.Tag;

    }
}
