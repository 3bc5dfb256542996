/*
 * ComfyUI catalog view model that restores IsExpand from the ComfyuiExpand cache entry on
 * navigation.
 */
using Wpf.Ui.Demo.Mvvm.Helpers;
using Wpf.Ui.Demo.Mvvm.Views.Pages;

namespace Wpf.Ui.Demo.Mvvm.ViewModels
{
    public partial class DataViewModel : CatalogPageVM
    {
        public DataPage DataPageUI { get; set; }

        public void OnNavigatedTo()
        {
            // Only the value on expands the list, and a missing entry collapses it.
            IsExpand = CacheManager.instance().GetFromCache("ComfyuiExpand") == "on";
        }
    }
}
