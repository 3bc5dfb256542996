/*
 * Resolves a window from the container, makes it owned by the main window and shows it without
 * blocking.
 */
using System;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;

namespace Wpf.Ui.Demo.Mvvm.Services
{
    /// <summary>
    /// 从容器创建并显示窗口
    /// </summary>
    public class WindowsProviderService
    {
        private readonly IServiceProvider _serviceProvider;

        public WindowsProviderService(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public T Show<T>() where T : Window
        {
            // This throws if T is not registered, and transient windows give a new instance per
            // call.
            var window = _serviceProvider.GetRequiredService<T>();
            // An owned window stays above the main window and is minimized and closed together
            // with it.
            window.Owner = Application.Current.MainWindow;
            window.Show();
            return window;
        }
    }
}
