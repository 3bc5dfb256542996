/*
 * Singleton holding two callbacks that let pages notify each other. Subscribers attach with +=,
 * and the emit methods call them synchronously on the caller's thread.
 */
using System;

namespace Wpf.Ui.Demo.Mvvm.Helpers
{
    /// <summary>
    /// 页面间事件
    /// </summary>
    public class EventMgr
    {
        private static readonly EventMgr _instance = new EventMgr();
        public static EventMgr instance() => _instance;

        /// <summary>
        /// 刷新项目列表
        /// </summary>
        public Action<object> onEventRefreshList;

        /// <summary>
        /// 已发出的刷新项目列表事件数
        /// </summary>
        public int refreshListCount { get; private set; }

        /// <summary>
        /// 刷新“我的”页面
        /// </summary>
        public Action onPageMy;

        public void emitEventRefreshList(object data)
        {
            // The count is raised before invoking, so emits with no subscriber are still counted.
            refreshListCount++;
            onEventRefreshList?.Invoke(data);
        }

        public void emitPageMy()
        {
            onPageMy?.Invoke();
        }
    }
}
