/*
 * Code-behind for the member shop page. The constructor stores the injected ShopMemberVM, makes
 * the page its own DataContext so XAML binds through ViewModel, then loads the XAML.
 */
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Wpf.Ui.Demo.Mvvm.Helpers;
using Wpf.Ui.Demo.Mvvm.ViewModels;

namespace Wpf.Ui.Demo.Mvvm.Views.Pages
{
    /// <summary>
    /// 会员商店页面
    /// </summary>
    public partial class ShopMemberPage : Page, INavigableView<ShopMemberVM>
    {
        public ShopMemberVM ViewModel
        {
            get;
        }

        public ShopMemberPage(ShopMemberVM viewModel)
        {
            ViewModel = viewModel;
            DataContext = this;
            InitializeComponent();
        }
    }
}
