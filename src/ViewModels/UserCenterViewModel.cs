/*
 * initUi awaits HttpUtils' login UI in the shared dialog presenter and, once a user comes back,
 * has the page refresh both lists; OnOpenSettingUi shows the settings dialog in that same
 * presenter.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Wpf.Ui.Demo.Mvvm.CustomUi;
using Wpf.Ui.Demo.Mvvm.Helpers;
using Wpf.Ui.Demo.Mvvm.Views.Pages;

namespace Wpf.Ui.Demo.Mvvm.ViewModels
{
    public partial class UserCenterViewModel : ObservableObject
    {
        /// <summary>
        /// This is dereferenced without a null check once login succeeds, so it must be set before
        /// initUi runs.
        /// </summary>
        public UserCenterPage CurUi { get; set; }

        /// <summary>
        /// 登录后加载我的发布与已购项目
        /// </summary>
        public async void initUi()
        {
            var user = await HttpUtils.instance().OpenLoginUi(MyUtils.instance().contentDialogService.GetContentPresenter());
            if (user != null)
            {
                CurUi.refreshUi("MyPublish", "MyBuy");
            }
        }

        public async void OnOpenSettingUi()
        {
            SettingUi settingUi = new SettingUi(MyUtils.instance().contentDialogService.GetContentPresenter());
            await settingUi.ShowAsync();
        }
    }
}
