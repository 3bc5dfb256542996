// Stand-in for the WPF-UI control library: button with icon, appearance and corner radius.
using System.Windows;
using System.Windows.Media;

namespace Wpf.Ui.Controls;

public class Button : System.Windows.Controls.Button
{
    static Button() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Button), new FrameworkPropertyMetadata(typeof(Button)));

    public static readonly DependencyProperty IconProperty =
        DependencyProperty.Register(nameof(Icon), typeof(object), typeof(Button));
    public static readonly DependencyProperty AppearanceProperty =
        DependencyProperty.Register(nameof(Appearance), typeof(ControlAppearance), typeof(Button),
            new PropertyMetadata(ControlAppearance.Secondary, (d, _) => ((Button)d).ApplyAppearance()));
    public static readonly DependencyProperty CornerRadiusProperty =
        DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(Button), new PropertyMetadata(new CornerRadius(4)));

    public object Icon { get => GetValue(IconProperty); set => SetValue(IconProperty, value); }
    public ControlAppearance Appearance { get => (ControlAppearance)GetValue(AppearanceProperty); set => SetValue(AppearanceProperty, value); }
    public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }

    private static readonly Brush AccentFallback = Themed.Frozen(Color.FromRgb(0x00, 0x5F, 0xB8));
    private static readonly Brush DangerBrush = Themed.Frozen(Color.FromRgb(0xC4, 0x2B, 0x1C));

    /// <summary>
    /// Brushes are set in code on each Appearance change, whereas WPF-UI's button takes them from
    /// style triggers.
    /// </summary>
    private void ApplyAppearance()
    {
        if (Appearance == ControlAppearance.Secondary)
        {
            ClearValue(BackgroundProperty);
            ClearValue(ForegroundProperty);
            ClearValue(BorderBrushProperty);
            return;
        }
        if (Appearance == ControlAppearance.Danger) Background = DangerBrush;
        else if (!Themed.Bind(this, BackgroundProperty, "AccentTextFillColorPrimaryBrush")) Background = AccentFallback;
        Foreground = Brushes.White;
        BorderBrush = Brushes.Transparent;
    }
}
