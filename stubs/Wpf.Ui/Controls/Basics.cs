// Stand-in for the WPF-UI control library: window, view contract and thin control subclasses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Wpf.Ui.Controls;

public interface INavigableView<out T>
{
    T ViewModel { get; }
}

/// <summary>
/// There are only three values here; WPF-UI's enum also has Info, Success, Caution and more.
/// </summary>
public enum ControlAppearance { Primary, Secondary, Danger }

public delegate void TypedEventHandler<TSender, TArgs>(TSender sender, TArgs args);

public class FluentWindow : Window
{
    /// <summary>
    /// This only follows the two theme brushes; WPF-UI's FluentWindow also has backdrop and
    /// title-bar extension settings, which are absent here.
    /// </summary>
    public FluentWindow()
    {
        SetResourceReference(BackgroundProperty, "ApplicationBackgroundBrush");
        SetResourceReference(ForegroundProperty, "TextFillColorPrimaryBrush");
    }
}

public class TextBlock : System.Windows.Controls.TextBlock
{
    static TextBlock() => DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBlock), new FrameworkPropertyMetadata(typeof(TextBlock)));
}

public class MenuItem : System.Windows.Controls.MenuItem { }

/// <summary>
/// This is a plain content host, without the Header and Icon that WPF-UI's card control has.
/// </summary>
public class CardControl : ContentControl
{
    static CardControl() => DefaultStyleKeyProperty.OverrideMetadata(typeof(CardControl), new FrameworkPropertyMetadata(typeof(CardControl)));
}

public class ToggleSwitch : ToggleButton { }

public class ProgressRing : ProgressBar
{
    static ProgressRing() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressRing), new FrameworkPropertyMetadata(typeof(ProgressRing)));
}

public class Image : Control
{
    static Image() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Image), new FrameworkPropertyMetadata(typeof(Image)));

    public static readonly DependencyProperty SourceProperty =
        DependencyProperty.Register(nameof(Source), typeof(ImageSource), typeof(Image));
    public static readonly DependencyProperty StretchProperty =
        DependencyProperty.Register(nameof(Stretch), typeof(Stretch), typeof(Image), new PropertyMetadata(Stretch.Uniform));
    public static readonly DependencyProperty CornerRadiusProperty =
        DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(Image));

    public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    public Stretch Stretch { get => (Stretch)GetValue(StretchProperty); set => SetValue(StretchProperty, value); }
    public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
}

internal static class Themed
{
    // Follows the theme resource when the application defines it; otherwise leaves the style's value.
    public static bool Bind(FrameworkElement e, DependencyProperty p, string key)
    {
        if (e.TryFindResource(key) == null) return false;
        e.SetResourceReference(p, key);
        return true;
    }

    public static SolidColorBrush Frozen(Color c)
    {
        var b = new SolidColorBrush(c);
        b.Freeze();
        return b;
    }
}
