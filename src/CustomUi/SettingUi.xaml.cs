/*
 * Settings content dialog that hosts the settings page in a frame.
 */
using System.Windows.Controls;
using Wpf.Ui.Demo.Mvvm.ViewModels;
using Wpf.Ui.Demo.Mvvm.Views.Pages;

namespace Wpf.Ui.Demo.Mvvm.CustomUi
{
    /// <summary>
    /// 设置弹窗
    /// </summary>
    public partial class SettingUi : ContentDialog
    {
        public SettingUi(ContentPresenter contentPresenter) : base(contentPresenter)
        {
            InitializeComponent();
            // A new SettingsPage and view model are created here, separate from the singletons
            // registered in the container.
            SettingFrame.Navigate(new SettingsPage(new SettingsViewModel()));
        }
    }
}
