namespace Wpf.Ui.Demo.Mvvm.ViewModels
{
    public partial class HumanPageVM : CatalogPageVM
    {
    }
}
