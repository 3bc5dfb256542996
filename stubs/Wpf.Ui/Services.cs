// Stand-in for the WPF-UI control library: dialog host and page navigation services.
using System.Windows;
using System.Windows.Controls;

namespace Wpf.Ui;

public interface IContentDialogService
{
    void SetContentPresenter(ContentPresenter contentPresenter);
    ContentPresenter GetContentPresenter();
}

public class ContentDialogService : IContentDialogService
{
    private ContentPresenter _presenter;
    public void SetContentPresenter(ContentPresenter contentPresenter) => _presenter = contentPresenter;
    public ContentPresenter GetContentPresenter() => _presenter;
}

public interface IPageService
{
    T GetPage<T>() where T : class;
    FrameworkElement GetPage(Type pageType);
}

/// <summary>
/// WPF-UI's service drives a NavigationView rather than a Frame and also offers back navigation,
/// which is absent here.
/// </summary>
public interface INavigationService
{
    void SetNavigationControl(Frame frame);
    bool Navigate(Type pageType);
}

public class NavigationService(IPageService pageService) : INavigationService
{
    private Frame _frame;
    public void SetNavigationControl(Frame frame) => _frame = frame;

    public bool Navigate(Type pageType)
    {
        if (_frame == null || pageService?.GetPage(pageType) is not { } page) return false;
        return _frame.Navigate(page);
    }
}
