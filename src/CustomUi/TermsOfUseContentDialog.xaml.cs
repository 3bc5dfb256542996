/*
 * Content dialog that shows the terms of use, with no logic beyond loading its layout.
 */
using System.Windows.Controls;

namespace Wpf.Ui.Demo.Mvvm.CustomUi
{
    /// <summary>
    /// 用户协议
    /// </summary>
    public partial class TermsOfUseContentDialog : ContentDialog
    {
        public TermsOfUseContentDialog(ContentPresenter contentPresenter) : base(contentPresenter)
        {
            InitializeComponent();
        }
    }
}
