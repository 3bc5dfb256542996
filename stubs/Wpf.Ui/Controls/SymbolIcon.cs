// Stand-in for the WPF-UI control library: icon-font glyphs and the icon source used by text boxes.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Wpf.Ui.Controls;

// Values are the glyph code points in the Windows icon fonts.
public enum SymbolRegular
{
    Clear16 = 0xE894,
    Dismiss16 = 0xE711,
    Eye16 = 0xE7B3,
    Search24 = 0xE721,
    TaskListAdd20 = 0xE9D5,
    Warning20 = 0xE7BA,
    Pause24 = 0xE769,
    Play24 = 0xE768,
    Share24 = 0xE72D,
    Stop24 = 0xE71A,
}

public class SymbolIcon : System.Windows.Controls.TextBlock
{
    /// <summary>
    /// Glyphs are drawn with the Windows Segoe icon fonts, whereas WPF-UI's SymbolIcon uses its own
    /// bundled Fluent System Icons fonts.
    /// </summary>
    private static readonly FontFamily Glyphs = new("Segoe Fluent Icons, Segoe MDL2 Assets");

    public static readonly DependencyProperty SymbolProperty =
        DependencyProperty.Register(nameof(Symbol), typeof(SymbolRegular), typeof(SymbolIcon),
            new PropertyMetadata(default(SymbolRegular), (d, _) => ((SymbolIcon)d).UpdateGlyph()));
    public static readonly DependencyProperty FilledProperty =
        DependencyProperty.Register(nameof(Filled), typeof(bool), typeof(SymbolIcon));

    public SymbolRegular Symbol { get => (SymbolRegular)GetValue(SymbolProperty); set => SetValue(SymbolProperty, value); }
    public bool Filled { get => (bool)GetValue(FilledProperty); set => SetValue(FilledProperty, value); }

    public SymbolIcon()
    {
        FontFamily = Glyphs;
        TextAlignment = TextAlignment.Center;
        UpdateGlyph();
    }

    /// <summary>
    /// Filled does not change the glyph here, so outline and filled icons look alike; WPF-UI
    /// switches to its filled font.
    /// </summary>
    private void UpdateGlyph() => Text = Symbol == 0 ? string.Empty : ((char)Symbol).ToString();
}

public class SymbolIconSource
{
    public SymbolRegular Symbol { get; set; }
    public bool Filled { get; set; }
    public double FontSize { get; set; } = 14;
    public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Center;

    public SymbolIcon CreateIconElement() => new()
    {
        Symbol = Symbol,
        Filled = Filled,
        FontSize = FontSize,
        VerticalAlignment = VerticalAlignment,
    };
}

public class IconSourceElement : ContentControl
{
    public static readonly DependencyProperty IconSourceProperty =
        DependencyProperty.Register(nameof(IconSource), typeof(SymbolIconSource), typeof(IconSourceElement),
            new PropertyMetadata(null, (d, e) => ((IconSourceElement)d).Content = (e.NewValue as SymbolIconSource)?.CreateIconElement()));

    public SymbolIconSource IconSource { get => (SymbolIconSource)GetValue(IconSourceProperty); set => SetValue(IconSourceProperty, value); }

    public IconSourceElement()
    {
        Focusable = false;
        IsTabStop = false;
        VerticalContentAlignment = VerticalAlignment.Center;
    }
}
