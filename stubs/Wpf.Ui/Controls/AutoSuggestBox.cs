// Stand-in for the WPF-UI control library: search text box with placeholder and trailing icon.
using System.Windows;
using System.Windows.Controls;

namespace Wpf.Ui.Controls;

public class AutoSuggestBoxTextChangedEventArgs(string text) : EventArgs
{
    public string Text { get; } = text;
}

public class AutoSuggestBox : TextBox
{
    static AutoSuggestBox() => DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoSuggestBox), new FrameworkPropertyMetadata(typeof(AutoSuggestBox)));

    public static readonly DependencyProperty PlaceholderTextProperty =
        DependencyProperty.Register(nameof(PlaceholderText), typeof(string), typeof(AutoSuggestBox));
    public static readonly DependencyProperty IconProperty =
        DependencyProperty.Register(nameof(Icon), typeof(object), typeof(AutoSuggestBox));

    public string PlaceholderText { get => (string)GetValue(PlaceholderTextProperty); set => SetValue(PlaceholderTextProperty, value); }
    public object Icon { get => GetValue(IconProperty); set => SetValue(IconProperty, value); }

    public new event TypedEventHandler<AutoSuggestBox, AutoSuggestBoxTextChangedEventArgs> TextChanged;

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        base.OnTextChanged(e);
        // This is raised on every text change, programmatic ones too, and its args carry no
        // Reason, unlike WPF-UI, whose args tell user input from other changes.
        TextChanged?.Invoke(this, new AutoSuggestBoxTextChangedEventArgs(Text));
    }
}
