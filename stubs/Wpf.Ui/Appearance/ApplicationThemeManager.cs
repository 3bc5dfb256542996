// Stand-in for the WPF-UI control library: light/dark theme resources.
using System.Windows;
using System.Windows.Media;
using Wpf.Ui.Controls;

namespace Wpf.Ui.Appearance;

public enum ApplicationTheme { Unknown, Light, Dark }

public static class ApplicationThemeManager
{
    public static void Apply(ApplicationTheme theme)
    {
        if (Application.Current is not { } app) return;
        bool dark = theme == ApplicationTheme.Dark;
        // This sets just four keys, whereas WPF-UI's Apply swaps in a whole theme dictionary.
        var r = app.Resources;
        r["ApplicationBackgroundBrush"] = Themed.Frozen(dark ? Color.FromRgb(0x20, 0x20, 0x20) : Color.FromRgb(0xF3, 0xF3, 0xF3));
        r["TextFillColorPrimaryBrush"] = Themed.Frozen(dark ? Colors.White : Color.FromArgb(0xE4, 0, 0, 0));
        r["AccentTextFillColorPrimaryBrush"] = Themed.Frozen(dark ? Color.FromRgb(0x4C, 0xA0, 0xE0) : Color.FromRgb(0x00, 0x5F, 0xB8));
        r["ControlFillColorDefaultBrush"] = dark ? Color.FromArgb(0x0F, 0xFF, 0xFF, 0xFF) : Color.FromArgb(0xB3, 0xFF, 0xFF, 0xFF);
    }
}
