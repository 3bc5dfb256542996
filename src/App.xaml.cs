/*
 * Builds the dependency injection container at startup, hands shared services to the MyUtils
 * singleton, applies the saved theme and shows the main window. Pages, their view models and the
 * navigation services are singletons, so each page keeps its state between visits. The admin,
 * upload, preview and project-edit windows and their view models are transient, so every resolve
 * creates a new one. The provider is local to this method, but WindowsProviderService and
 * PageService receive it and keep resolving from it later.
 */
using System.Linq;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using Wpf.Ui.Demo.Mvvm.Helpers;
using Wpf.Ui.Demo.Mvvm.Services;
using Wpf.Ui.Demo.Mvvm.ViewModels;
using Wpf.Ui.Demo.Mvvm.Views.Pages;
using Wpf.Ui.Demo.Mvvm.Views.Windows;

namespace Wpf.Ui.Demo.Mvvm
{
    public partial class App : Application
    {
        private void OnStartup(object sender, StartupEventArgs e)
        {
            var services = new ServiceCollection();
            services.AddSingleton<WindowsProviderService>();
            services.AddSingleton<IPageService, PageService>();
            services.AddSingleton<INavigationService, NavigationService>();
            services.AddSingleton<IContentDialogService, ContentDialogService>();

            services.AddSingleton<MainWindow>();
            // 页面
            services.AddSingleton<DashboardPage>();
            services.AddSingleton<DashboardViewModel>();
            services.AddSingleton<CloudPage>();
            services.AddSingleton<CloudPageVM>();
            services.AddSingleton<DataPage>();
            services.AddSingleton<DataViewModel>();
            services.AddSingleton<HumanPage>();
            services.AddSingleton<HumanPageVM>();
            services.AddSingleton<PageMy>();
            services.AddSingleton<PageMyViewModel>();
            services.AddSingleton<UserCenterPage>();
            services.AddSingleton<UserCenterViewModel>();
            services.AddSingleton<ShopMemberPage>();
            services.AddSingleton<ShopMemberVM>();
            services.AddSingleton<HelpPage>();
            services.AddSingleton<HelpPageViewModel>();
            services.AddSingleton<SettingsPage>();
            services.AddSingleton<SettingsViewModel>();
            // 窗口，每次打开新建
            services.AddTransient<AdminWindow>();
            services.AddTransient<AdminViewModel>();
            services.AddTransient<UploadPage>();
            services.AddTransient<UploadViewModel>();
            services.AddTransient<PreviewWindow>();
            services.AddTransient<PreviewWindowVM>();
            services.AddTransient<ProjectEditWindow>();
            services.AddTransient<ProjectEditWindowVM>();

            var provider = services.BuildServiceProvider();
            // The dialog service, window provider and shared project id are stored on MyUtils
            // before MainWindow is resolved and shown, so they are already set when the window is
            // built.
            MyUtils.instance().contentDialogService = provider.GetRequiredService<IContentDialogService>();
            MyUtils.instance().windowsProviderService = provider.GetRequiredService<WindowsProviderService>();
            // This is the first command-line argument, or null when the app starts without
            // arguments.
            MyUtils.instance().shareProjectId = e.Args.FirstOrDefault();
            // A missing Theme entry gives null, which ApplyTheme treats as light.
            CatalogPageVM.ApplyTheme(CacheManager.instance().GetFromCache("Theme"));

            MainWindow = provider.GetRequiredService<MainWindow>();
            MainWindow.Show();
        }
    }
}
