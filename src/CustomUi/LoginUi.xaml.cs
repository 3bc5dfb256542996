/*
 * Login content dialog that only collects an account name, which is read after it closes.
 */
using System.Windows.Controls;

namespace Wpf.Ui.Demo.Mvvm.CustomUi
{
    /// <summary>
    /// 登录框（登录服务的替身：只填账号名）
    /// </summary>
    public partial class LoginUi : ContentDialog
    {
        public LoginUi(ContentPresenter contentPresenter) : base(contentPresenter)
        {
            InitializeComponent();
        }

        /// <summary>
        /// The value is trimmed, so surrounding spaces are not sent to Login.
        /// </summary>
        public string UserName => NameBox.Text.Trim();
    }
}
