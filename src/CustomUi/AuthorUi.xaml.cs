/*
 * Content dialog that shows a publisher's projects, with the given User as its binding source.
 */
using System.Windows.Controls;
using Wpf.Ui.Demo.Mvvm.Models;

namespace Wpf.Ui.Demo.Mvvm.CustomUi
{
    /// <summary>
    /// 发布者的项目列表
    /// </summary>
    public partial class AuthorUi : ContentDialog
    {
        public AuthorUi(ContentPresenter contentPresenter, User user) : base(contentPresenter)
        {
            DataContext = user;
            InitializeComponent();
        }
    }
}
