/*
 * Resolves pages from the dependency injection container, either by generic type or by Type.
 */
using System;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;

namespace Wpf.Ui.Demo.Mvvm.Services
{
    /// <summary>
    /// 从容器获取页面
    /// </summary>
    public class PageService : IPageService
    {
        private readonly IServiceProvider _serviceProvider;

        public PageService(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public T GetPage<T>() where T : class
        {
            // GetService returns null for an unregistered type. Pages are singletons, so each call
            // returns the same instance.
            return _serviceProvider.GetService<T>();
        }

        public FrameworkElement GetPage(Type pageType)
        {
            // This also gives null when the resolved service is not a FrameworkElement.
            return _serviceProvider.GetService(pageType) as FrameworkElement;
        }
    }
}
