using CommunityToolkit.Mvvm.ComponentModel;

namespace Wpf.Ui.Demo.Mvvm.ViewModels
{
    public partial class UploadViewModel : ObservableObject
    {
    }
}
