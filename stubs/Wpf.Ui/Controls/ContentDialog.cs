// Stand-in for the WPF-UI control library: in-window modal dialog shown in a ContentPresenter.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Wpf.Ui.Controls;

public enum ContentDialogResult { None, Primary, Secondary }

public class ContentDialog : ContentControl
{
    static ContentDialog() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ContentDialog), new FrameworkPropertyMetadata(typeof(ContentDialog)));

    public static readonly DependencyProperty TitleProperty = Reg(nameof(Title), typeof(object));
    public static readonly DependencyProperty PrimaryButtonTextProperty = Reg(nameof(PrimaryButtonText));
    public static readonly DependencyProperty SecondaryButtonTextProperty = Reg(nameof(SecondaryButtonText));
    public static readonly DependencyProperty CloseButtonTextProperty = Reg(nameof(CloseButtonText));

    private static DependencyProperty Reg(string name, Type type = null) =>
        DependencyProperty.Register(name, type ?? typeof(string), typeof(ContentDialog));

    public object Title { get => GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public string PrimaryButtonText { get => (string)GetValue(PrimaryButtonTextProperty); set => SetValue(PrimaryButtonTextProperty, value); }
    public string SecondaryButtonText { get => (string)GetValue(SecondaryButtonTextProperty); set => SetValue(SecondaryButtonTextProperty, value); }
    public string CloseButtonText { get => (string)GetValue(CloseButtonTextProperty); set => SetValue(CloseButtonTextProperty, value); }

    private readonly ContentPresenter _presenter;
    private TaskCompletionSource<ContentDialogResult> _result;

    protected ContentDialog()
    {
        Themed.Bind(this, BackgroundProperty, "ApplicationBackgroundBrush");
        Themed.Bind(this, ForegroundProperty, "TextFillColorPrimaryBrush");
    }

    public ContentDialog(ContentPresenter contentPresenter) : this() => _presenter = contentPresenter;

    /// <summary>
    /// This takes no cancellation token, unlike WPF-UI's ShowAsync.
    /// </summary>
    public Task<ContentDialogResult> ShowAsync()
    {
        _result?.TrySetResult(ContentDialogResult.None);
        _result = new TaskCompletionSource<ContentDialogResult>();
        if (_presenter == null) throw new InvalidOperationException("No content presenter to show the dialog in.");
        _presenter.Content = this;
        return _result.Task;
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        Hook("PART_PrimaryButton", ContentDialogResult.Primary);
        Hook("PART_SecondaryButton", ContentDialogResult.Secondary);
        Hook("PART_CloseButton", ContentDialogResult.None);
    }

    private void Hook(string part, ContentDialogResult result)
    {
        if (GetTemplateChild(part) is ButtonBase b) b.Click += (_, _) => Close(result);
    }

    /// <summary>
    /// Any button closes the dialog at once here, whereas WPF-UI's dialog first raises a cancelable
    /// Closing event and calls the overridable OnButtonClick.
    /// </summary>
    private void Close(ContentDialogResult result)
    {
        if (_presenter != null && ReferenceEquals(_presenter.Content, this)) _presenter.Content = null;
        _result?.TrySetResult(result);
        _result = null;
    }
}
