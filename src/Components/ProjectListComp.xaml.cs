/*
 * A WPF control that lists the projects for one tab, chosen by TabName, and runs a batch start or
 * stop over the projects the user selects. Setting TabName calls initUi. initUi picks a project
 * source for that tab, marks which items exist on disk and caches their posters in two waves, then
 * assigns ProjectList. The ProjectList setter regroups the items into ProjectGroups by
 * digital_type. Search text filters srcProjectList, which holds the full loaded list. In
 * multi-select mode, checked items live in SelectedProjects and in an _id dictionary that is saved
 * through CacheManager, and the batch button either boots or stops those items depending on
 * IsBatchRunning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Microsoft.Web.WebView2.Core;
using System.Collections.ObjectModel;
using Wpf.Ui.Demo.Mvvm.Models;
using Wpf.Ui.Demo.Mvvm.CustomUi;
using Wpf.Ui.Demo.Mvvm.Helpers;
using Wpf.Ui.Demo.Mvvm.Views.Windows;
using Newtonsoft.Json;
using System.Windows.Input;

namespace Wpf.Ui.Demo.Mvvm.Components
{
    public partial class ProjectListComp : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by every bindable property setter below, so the XAML bound to this control
        /// (DataContext is this) picks up new collections.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        #region
        /// <summary>
        /// A dependency property, so XAML can set or bind the tab. Its change callback is what
        /// starts loading. The callback only fires when the value actually changes, so assigning
        /// the default empty string does nothing.
        /// </summary>
        public static readonly DependencyProperty TabNameProperty =
            DependencyProperty.Register(
                "TabName",
                typeof(string),
                typeof(ProjectListComp),
                new PropertyMetadata(string.Empty, OnTabNameChanged)
            );
        public string TabName
        {
            get { return (string)GetValue(TabNameProperty); }
            set { SetValue(TabNameProperty, value); }
        }

        /// <summary>
        /// initUi is itself async void and catches its own exceptions, so this handler returns as
        /// soon as initUi reaches its first await.
        /// </summary>
        private static async void OnTabNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (d is ProjectListComp projectListComp)
                {
                   
                        projectListComp.initUi();
                }
            }
            catch (Exception) {  }
        }

        /// <summary>
        /// A new collection is assigned on each load or filter. Every real change regroups it, but
        /// edits to the items inside do not trigger GroupProjects.
        /// </summary>
        private ObservableCollection<ProjectItem> _projectList;
        public ObservableCollection<ProjectItem> ProjectList
        {
            get { return _projectList; }
            set
            {
                if (_projectList != value)
                {
                    _projectList = value;
                    OnPropertyChanged(nameof(ProjectList));
                    GroupProjects();
                }
            }
        }


        /// <summary>
        /// The hot-search words shown as clickable suggestions. initUi fills them from the config
        /// value for the current tab.
        /// </summary>
        private ObservableCollection<string> _aiHotSearch;

        public ObservableCollection<string> AiHotSearch
        {
            get { return _aiHotSearch; }
            set
            {
                if (_aiHotSearch != value)
                {
                    _aiHotSearch = value;
                    OnPropertyChanged(nameof(AiHotSearch));
                }
            }
        }

        /// <summary>
        /// The grouped view of ProjectList. It is only rebuilt by GroupProjects, never edited in
        /// place.
        /// </summary>
        private ObservableCollection<IGrouping<string, ProjectItem>> _projectGroups;
        public ObservableCollection<IGrouping<string, ProjectItem>> ProjectGroups
        {
            get { return _projectGroups; }
            set
            {
                if (_projectGroups != value)
                {
                    _projectGroups = value;
                    OnPropertyChanged(nameof(ProjectGroups));
                }
            }
        }

        /// <summary>
        /// Groups by digital_type, with empty or null types going to one fallback key. Groups are
        /// ordered by their highest ZIndex, and items within a group by ZIndex, both descending.
        /// Example: A(3), A(1) and untyped(5) give the fallback group first, holding 5, then group
        /// A holding 3, 1. An empty list gives an empty ProjectGroups.
        /// </summary>
        private void GroupProjects()
        {
            if (ProjectList == null) return;

            var groups = ProjectList
                .GroupBy(p => string.IsNullOrEmpty(p.digital_type) ? "其他" : p.digital_type)
                .OrderByDescending(g => g.Max(p => p.ZIndex))
                .Select(g => new GroupedProjects
                {
                    Key = g.Key,
                    Items = new ObservableCollection<ProjectItem>(
                        g.OrderByDescending(p => p.ZIndex)
                    )
                });

            ProjectGroups = new ObservableCollection<IGrouping<string, ProjectItem>>(groups);
        }

        /// <summary>
        /// Holds each group's already-sorted items in a concrete collection, so bindings can
        /// enumerate Key and items repeatedly without re-running the LINQ query.
        /// </summary>
        private class GroupedProjects : IGrouping<string, ProjectItem>
        {
            public string Key { get; set; }
            public ObservableCollection<ProjectItem> Items { get; set; }

            public IEnumerator<ProjectItem> GetEnumerator()
            {
                return Items.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// Starts out as an empty collection, so the checkbox handlers and the batch methods can
        /// add, remove and count without null checks.
        /// </summary>
        private ObservableCollection<ProjectItem> _selectedProjects = new ObservableCollection<ProjectItem>();
        public ObservableCollection<ProjectItem> SelectedProjects
        {
            get { return _selectedProjects; }
            set
            {
                if (_selectedProjects != value)
                {
                    _selectedProjects = value;
                    OnPropertyChanged(nameof(SelectedProjects));
                }
            }
        }

        // 各项目的选择状态（_id → 是否选中）
        private Dictionary<string, bool> _projectSelectionState = new Dictionary<string, bool>();

        // 选择状态的缓存键名
        private const string CACHE_KEY_SELECTED_PROJECTS = "HumanSelectedProjects";

        // 批处理是否正在运行
        private bool _isBatchRunning = false;
        /// <summary>
        /// The setter only touches the button when the value flips, so the text and colour always
        /// match the next action that BatchActionButton_Click will take.
        /// </summary>
        public bool IsBatchRunning
        {
            get { return _isBatchRunning; }
            set
            {
                if (_isBatchRunning != value)
                {
                    _isBatchRunning = value;
                    UpdateBatchActionButton();
                }
            }
        }

        // 更新批量按钮的文本和样式
        private void UpdateBatchActionButton()
        {
            if (IsBatchRunning)
            {
                BatchActionButton.Content = "停止";
                BatchActionButton.Appearance = ControlAppearance.Danger; // 红色样式
            }
            else
            {
                BatchActionButton.Content = "启动";
                BatchActionButton.Appearance = ControlAppearance.Primary; // 蓝色样式
            }
        }
        #endregion
        /// <summary>
        /// Field initializers run before this body. That means _seenRefreshCount already equals the
        /// current refresh count, and the first Loaded does not reload unless a refresh happened in
        /// between.
        /// </summary>
        public ProjectListComp()
        {
            InitializeComponent();
            
            // Bindings in the XAML resolve against this control's own properties, such as
            // ProjectGroups and AiHotSearch.
            DataContext = this;

            AutoSuggestBox.TextChanged += AutoSuggestBox_TextChanged;

            // While the control is shown, any refresh-list event reloads it with clearCache true.
            // It is unsubscribed when unloaded, so the singleton keeps no closed control alive,
            // and an event missed meanwhile reloads it when it is shown again.
            Loaded += (s, e) =>
            {
                // Removing the handler before adding it keeps exactly one subscription when Loaded
                // fires again after an Unloaded.
                EventMgr.instance().onEventRefreshList -= onEventRefreshListFun;
                EventMgr.instance().onEventRefreshList += onEventRefreshListFun;
                if (_seenRefreshCount != EventMgr.instance().refreshListCount) onEventRefreshListFun(null);
            };
            Unloaded += (s, e) => EventMgr.instance().onEventRefreshList -= onEventRefreshListFun;
            
            // Loads the saved selection dictionary once per control. initUi reloads it again for
            // the Human tab after each non-first load.
            LoadSelectionStateFromCache();
        }

        // 从缓存加载选择状态
        private void LoadSelectionStateFromCache()
        {
            try
            {
                var cachedSelections = CacheManager.instance().Get<Dictionary<string, bool>>(CACHE_KEY_SELECTED_PROJECTS);
                // An empty or missing cache entry leaves the current, empty dictionary in place. A
                // read or parse failure is swallowed the same way.
                if (cachedSelections != null && cachedSelections.Count > 0)
                {
                    _projectSelectionState = cachedSelections;
                    
                    // 如果有项目列表，立即应用到UI上
                    if (ProjectList != null)
                    {
                        foreach (var project in ProjectList)
                        {
                            if (_projectSelectionState.ContainsKey(project._id))
                            {
                                project.IsChecked = _projectSelectionState[project._id];
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // 忽略加载错误
            }
        }

        // 本控件处理过的刷新事件数，与已发出的数比较，得知隐藏期间是否错过刷新
        private int _seenRefreshCount = EventMgr.instance().refreshListCount;

        /// <summary>
        /// Records the count before reloading, so the next Loaded comparison treats this refresh as
        /// handled. The data argument is ignored, which is why Loaded can pass null.
        /// </summary>
        private void onEventRefreshListFun(object data)
        {
            _seenRefreshCount = EventMgr.instance().refreshListCount;
            initUi(true);
        }

        /// <summary>
        /// Loads the list for TabName. clearCache is passed to GetProjects for the tabs that honour
        /// it. A null result keeps the previous ProjectList. An empty result shows the no-data text
        /// and then assigns an empty list.
        /// </summary>
        public async void initUi(bool clearCache = false)
        {
            try
            {
                MyUtils.instance().TitleProgressBar.Visibility = Visibility.Visible;

                // Set when the published list was not in ProjectListMap yet. In that case the
                // locally cached copy is shown first, and a second pass with clearCache true
                // follows at the end.
                bool isFirst = false;

                // 确保开始时 ProgressRing 是显示的
                RootStatusBar.Visibility = Visibility.Visible;
                
                NoDataText.Visibility = Visibility.Collapsed;

                List<ProjectItem> myProjectList = null;
                // Cloud, ZhuYe, comfyui and Human all read this same published list. They differ
                // only in the hot-search key, the placeholder text and the filter.
                var url = GlobalData.PublishProjectUrl;
                List<ProjectItem> publishedList = null;

                AutoSuggestBox.PlaceholderText = "搜索项目";
                switch (TabName)
                {
                    case "Cloud": //模型
                        {
                            var cl = await HttpUtils.instance().GetComfyUIConfig();
                            if (cl != null)
                            {
                                // The config value is split on the '、' separator into one
                                // suggestion per word, so "a、b、c" gives three.
                                var aiHotSearch = cl["cloud_hot_search"].ToString().Split('、');
                                AiHotSearch = new ObservableCollection<string>(aiHotSearch); // 使用 ObservableCollection
                            }
                            AutoSuggestBox.PlaceholderText = "搜索云AI项目";

                            // On first entry the persisted JSON is tried before the network.
                            // Adding the list to ProjectListMap sends later entries straight to
                            // GetProjects.
                            if (!HttpUtils.instance().ProjectListMap.ContainsKey(url)) //第一次进来时
                            {
                                isFirst = true;
                                try
                                {
                                    // The cached JSON maps URL to project list. If it is missing
                                    // or unparsable, publishedList stays null and the fetch below
                                    // runs.
                                    var json = CacheManager.instance().GetFromCache("ProjectItems");
                                    if (json != null)
                                    {
                                        var cachedData = JsonConvert.DeserializeObject<Dictionary<string, List<ProjectItem>>>(json);
                                        publishedList = cachedData.ContainsKey(url) ? cachedData[url] : null;
                                        if (publishedList != null)
                                        {
                                            HttpUtils.instance().ProjectListMap.Add(url, publishedList);
                                        }
                                    }
                                }
                                catch (Exception) { }
                                if (publishedList == null)
                                {
                                    publishedList = await HttpUtils.instance().GetProjects(GlobalData.PublishProjectUrl, clearCache);
                                }
                            }
                            else
                            {
                                publishedList = await HttpUtils.instance().GetProjects(GlobalData.PublishProjectUrl, clearCache);
                            }

                            // 过滤出云端项目
                            if (publishedList != null)
                            {
                                // Runs on the unfiltered list, so a shared project id is found
                                // even if this tab's filter would hide that project.
                                OpenSharedProject(publishedList);

                                // Keeps items with Status 1 that are neither digital-human nor
                                // ComfyUI and have at least one button with a CloudUrl. A project
                                // with both cloud and local buttons appears in both Cloud and
                                // ZhuYe.
                                myProjectList = publishedList.Where(p => p.Status == 1 && !p.digital_human &&
                                                                !p.IsComfyui && p.Buttons.Any(b => !string.IsNullOrEmpty(b.CloudUrl))).ToList();
                            }

                            break;
                        }
                    case "ZhuYe": //模型
                        {
                            var cl = await HttpUtils.instance().GetComfyUIConfig();
                            if (cl != null)
                            {
                                var aiHotSearch = cl["ai_hot_search"].ToString().Split('、');
                                AiHotSearch = new ObservableCollection<string>(aiHotSearch); // 使用 ObservableCollection
                            }
                            AutoSuggestBox.PlaceholderText = "搜索AI应用";

                            if (!HttpUtils.instance().ProjectListMap.ContainsKey(url)) //第一次进来时
                            {
                                isFirst = true;
                                try
                                {
                                    var json = CacheManager.instance().GetFromCache("ProjectItems");
                                    if (json != null)
                                    {
                                        var cachedData = JsonConvert.DeserializeObject<Dictionary<string, List<ProjectItem>>>(json);
                                        publishedList = cachedData.ContainsKey(url) ? cachedData[url] : null;
                                        if (publishedList != null)
                                        {
                                            HttpUtils.instance().ProjectListMap.Add(url, publishedList);
                                        }
                                    }
                                }
                                catch (Exception) { }
                                if (publishedList == null)
                                {
                                    publishedList = await HttpUtils.instance().GetProjects(GlobalData.PublishProjectUrl, clearCache);
                                }
                            }
                            else
                            {
                                publishedList = await HttpUtils.instance().GetProjects(GlobalData.PublishProjectUrl, clearCache);
                            }

                            if (publishedList != null)
                            {

                                OpenSharedProject(publishedList);

                                // Same as the Cloud filter, except it needs at least one button
                                // without a CloudUrl.
                                myProjectList = publishedList.Where(p => p.Status == 1 && !p.digital_human &&
                                                                !p.IsComfyui && p.Buttons.Any(b => string.IsNullOrEmpty(b.CloudUrl))).ToList();
                            }

                            break;
                        }
                    case "comfyui":
                        {
                            var cl = await HttpUtils.instance().GetComfyUIConfig();
                            if (cl != null)
                            {
                                var comfyui_hot_search = cl["comfyui_hot_search"].ToString().Split('、');
                                AiHotSearch = new ObservableCollection<string>(comfyui_hot_search); // 使用 ObservableCollection
                            }
                            AutoSuggestBox.PlaceholderText = "搜索工作流";

                            if (!HttpUtils.instance().ProjectListMap.ContainsKey(url)) //第一次进来时
                            {
                                isFirst = true;
                                try
                                {
                                    var json = CacheManager.instance().GetFromCache("ProjectItems");
                                    if (json != null)
                                    {
                                        var cachedData = JsonConvert.DeserializeObject<Dictionary<string, List<ProjectItem>>>(json);
                                        publishedList = cachedData.ContainsKey(url) ? cachedData[url] : null;


                                        if (publishedList != null)
                                        {
                                            HttpUtils.instance().ProjectListMap.Add(url, publishedList);
                                        }
                                    }
                                }
                                catch (Exception) { }
                                if (publishedList == null)
                                {
                                    publishedList = await HttpUtils.instance().GetProjects(GlobalData.PublishProjectUrl, clearCache);
                                }
                            }
                            else
                            {
                                publishedList = await HttpUtils.instance().GetProjects(GlobalData.PublishProjectUrl, clearCache);
                            }

                            if (publishedList != null)
                            {
                                OpenSharedProject(publishedList);

                                // Keeps ComfyUI projects with Status 1 and at least one button
                                // without a CloudUrl.
                                myProjectList = publishedList.Where(p => p.Status == 1 && !p.digital_human && p.IsComfyui &&
                                                                p.Buttons.Any(b => string.IsNullOrEmpty(b.CloudUrl))).ToList();
                            }

                            break;
                        }
                    case "Human": //数字人、
                        {
                            var cl = await HttpUtils.instance().GetComfyUIConfig();
                            if (cl != null)
                            {
                                var reviewer_hot_search = cl["reviewer_hot_search"].ToString().Split('、');
                                AiHotSearch = new ObservableCollection<string>(reviewer_hot_search); // 使用 ObservableCollection
                            }
                            AutoSuggestBox.PlaceholderText = "搜索数字人";

                            if (!HttpUtils.instance().ProjectListMap.ContainsKey(url)) //第一次进来时
                            {
                                isFirst = true;
                                try
                                {
                                    var json = CacheManager.instance().GetFromCache("ProjectItems");
                                    if (json != null)
                                    {
                                        var cachedData = JsonConvert.DeserializeObject<Dictionary<string, List<ProjectItem>>>(json);
                                        publishedList = cachedData.ContainsKey(url) ? cachedData[url] : null;


                                        if (publishedList != null)
                                        {
                                            HttpUtils.instance().ProjectListMap.Add(url, publishedList);
                                        }
                                    }
                                }
                                catch (Exception) { }
                                if (publishedList == null)
                                {
                                    publishedList = await HttpUtils.instance().GetProjects(GlobalData.PublishProjectUrl, clearCache);
                                }
                            }
                            else
                            {
                                publishedList = await HttpUtils.instance().GetProjects(GlobalData.PublishProjectUrl, clearCache);
                            }

                            if (publishedList != null)
                            {
                                // Human keeps every Status 1 digital-human project, whatever its
                                // buttons or ComfyUI flag.
                                OpenSharedProject(publishedList);

                                // 过滤出数字人项目
                                myProjectList = publishedList
                                    .Where(p => p.Status == 1 && p.digital_human)
                                    .ToList();
                            }

                            break;
                        }
                    case "ShenHe": //审核
                        {
                            // The review list is always requested with clearCache false, whatever
                            // the caller passed.
                            myProjectList = await HttpUtils.instance().GetProjects(GlobalData.ProjectsReview,
                                                                            false);

                            break;
                        }
                    case "MyPublish": //发布 
                        {
                            myProjectList = await HttpUtils.instance().GetProjects(GlobalData.Projects,
                                                                                clearCache);

                            break;
                        }
                    case "AuthorUi":
                        {
                            // Reads the user that OpenAuthorUi stored and removes it, so a later
                            // pass does not reuse it. Without the key, myProjectList stays null,
                            // so the no-data text shows and the method returns early.
                            if (!MyUtils.instance().uiSendData.ContainsKey("toUser")) break;
                            var toUser = (User)MyUtils.instance().uiSendData["toUser"];
                            MyUtils.instance().uiSendData.Remove("toUser");
                            // The request path is the user endpoint followed by "/" and the user's
                            // _id.
                            myProjectList = await HttpUtils.instance().GetProjects(GlobalData.ProjectsUser + "/" + toUser._id,
                                                                            false);

                            break;
                        }
                    case "MyBuy": //订单
                        {
                            myProjectList = await HttpUtils.instance().GetProjects(GlobalData.ProjectsBuy,
                                                                                    false);

                            break;
                        }
                    default: //我的工作流
                        // Any other tab name gets an empty list, which shows the no-data text and
                        // assigns an empty ProjectList.
                        myProjectList = new List<ProjectItem>();

                        break;
                }
                RootStatusBar.Visibility = Visibility.Collapsed;

                if (myProjectList == null || myProjectList.Count <= 0)
                {
                    NoDataText.Visibility = Visibility.Visible;
                }

                // Only null returns early. An empty list continues, so ProjectList is replaced
                // with an empty collection and stale items are cleared.
                if (myProjectList == null)
                {
                    MyUtils.instance().TitleProgressBar.Visibility = Visibility.Collapsed;
                    return;
                }

                // Sorts by ZIndex, highest first: 5, 9, 1 becomes 9, 5, 1. That order decides
                // which items get their posters cached first.
                myProjectList?.Sort((x, y) => y.ZIndex.CompareTo(x.ZIndex));

                var aiPath = MyUtils.instance().getAiPath();
                // GetDirectories returns the full paths of the immediate subfolders, and
                // List.Contains compares them as exact, case-sensitive strings. aiPath combined
                // with "proj" only matches if the folder path is spelled the same way.
                var folders = Directory.GetDirectories(aiPath);
                foreach (var item in myProjectList)
                {
                    if (item.IsComfyui)
                    {
                        // ComfyUI workflows live under comfyui/workflow inside the AI path and are
                        // checked with Directory.Exists, not against the top-level folder list.
                        var itemPath = Path.Combine(aiPath, "comfyui", "workflow", item.WorkPath);
                        if (Directory.Exists(itemPath))
                        {
                            item.Downloaded = Visibility.Visible;
                        }
                        else
                        {
                            item.Downloaded = Visibility.Collapsed;
                        }
                    }
                    else if (item.WorkPath != null)
                    {
                        var itemPath = Path.Combine(aiPath, item.WorkPath);

                        item.Downloaded = folders.Contains(itemPath) ? Visibility.Visible : Visibility.Collapsed;
                    }
                    else
                    {
                        item.Downloaded = Visibility.Collapsed;
                    }
                }

                // The full sorted list that filterByTxt filters from. It is replaced on every
                // load.
                srcProjectList = myProjectList;
                var tempProjectList = new List<ProjectItem>();

                var dispatcher = Application.Current.Dispatcher;

                // 先缓存前 12 个封面并显示
                var cachePosterTasks = new List<Task>();
                // Caches up to 12 posters before showing anything. With 30 items, 12 are shown
                // first and all 30 after the remaining 18 are cached. With 5 items the second loop
                // adds nothing, and the same 5 are assigned again as a new collection.
                for (var i = 0; i < Math.Min(12, myProjectList.Count); i++)
                {
                    var item = myProjectList[i];
                    Task posterTask = CacheFile.instance().CacheFileAsync(item.Poster);
                    cachePosterTasks.Add(posterTask);
                    tempProjectList.Add(item);
                }
                await Task.WhenAll(cachePosterTasks);

                // Assigns on the UI thread. The setter raises PropertyChanged and regroups.
                await dispatcher.InvokeAsync(() =>
                {
                    ProjectList = new ObservableCollection<ProjectItem>(tempProjectList);
                });

                // 处理剩余图片的缓存任务
                var remainingTasks = new List<Task>();
                for (var i = 12; i < myProjectList.Count; i++)
                {
                    var item = myProjectList[i];
                    Task posterTask =  CacheFile.instance().CacheFileAsync(item.Poster);
                    remainingTasks.Add(posterTask);
                    // tempProjectList already holds the first 12, so appending here gives the full
                    // list in sorted order for the second assignment.
                    tempProjectList.Add(item);
                }

                await Task.WhenAll(remainingTasks);


                // 再将数据传递给List组件
                await dispatcher.InvokeAsync(() =>
                {
                    ProjectList = new ObservableCollection<ProjectItem>(tempProjectList);
                });

                if (isFirst)
                {
                    // After the cached copy has been shown, this reloads from the server. The
                    // progress bar is left visible for that pass to hide.
                    initUi(true);
                }
                else
                {
                    MyUtils.instance().TitleProgressBar.Visibility = Visibility.Collapsed;
                    
                    // 如果是Human标签，恢复任务选择状态
                    if (TabName == "Human")
                    {
                        // 从缓存加载选择状态
                        var cachedSelections = CacheManager.instance().Get<Dictionary<string, bool>>(CACHE_KEY_SELECTED_PROJECTS);
                        // Only IsChecked is restored here. SelectedProjects is rebuilt from the
                        // dictionary when multi-select mode is turned on.
                        if (cachedSelections != null && cachedSelections.Count > 0)
                        {
                            _projectSelectionState = cachedSelections;
                            
                            // 立即应用选择状态到UI上
                            foreach (var project in ProjectList)
                            {
                                if (_projectSelectionState.ContainsKey(project._id))
                                {
                                    project.IsChecked = _projectSelectionState[project._id];
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during loading or rendering is logged and the method ends.
                MyLogger.Instance.Error(ex, "列表渲染异常");
            }
        }

        private List<ProjectItem> srcProjectList;
        /// <summary>
        /// Matches the text as a case-insensitive substring of Name or intro, so "ai" matches "My
        /// AI Tool". Blank text restores the full list. Before the first load, srcProjectList is
        /// null and the call is ignored.
        /// </summary>
        public void filterByTxt(string txt)
        {
            if (srcProjectList == null) return;

            if (string.IsNullOrWhiteSpace(txt))
            {
                ProjectList = new ObservableCollection<ProjectItem>(srcProjectList);
                return;
            }

            var filteredList = srcProjectList.Where(item =>
                (item.Name != null && item.Name.IndexOf(txt, StringComparison.OrdinalIgnoreCase) >= 0) ||
                (item.intro != null && item.intro.IndexOf(txt, StringComparison.OrdinalIgnoreCase) >= 0))
                .ToList();

            ProjectList = new ObservableCollection<ProjectItem>(filteredList);
        }

        private void AutoSuggestBox_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
        {
            filterByTxt(args.Text);
        }

        private async void toPageMy(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                // The element's Tag must hold a ProjectItem, or this cast throws.
                var projectItem = (ProjectItem)element.Tag;

                Application.Current.Dispatcher.Invoke(async () =>
                {
                    if (TabName == "ShenHe")
                    {
                        try
                        {
                            // Passes the item to ProjectEditWindow through uiSendData under
                            // "projectItem". If adding fails, the error is ignored and the window
                            // is still shown.
                            MyUtils.instance().uiSendData.Add("projectItem", projectItem);
                        }
                        catch (Exception) { }
                        MyUtils.instance().windowsProviderService.Show<ProjectEditWindow>();
                    }
                    else
                    {
                        openByProjectItem(projectItem);
                    }

                });
            }
        }
        #region

        /// <summary>
        /// The author Border carries the User in its Tag. A null Tag is skipped.
        /// </summary>
        private void ToAuthor(object sender, MouseButtonEventArgs e)
        {

            if (sender is Border border)
            {
                User user = (User)border.Tag;
                if (user != null)
                {
                    OpenAuthorUi(user);
                }
            }

        }

        private async void OpenAuthorUi(User user)
        {
            try
            {
                // This must be stored before the AuthorUi dialog loads its list, since the
                // AuthorUi tab in initUi reads and removes "toUser".
                MyUtils.instance().uiSendData.Add("toUser", user);
            }
            catch (Exception) { }

            AuthorUi authorUi = new AuthorUi(MyUtils.instance().contentDialogService.GetContentPresenter(),
                user);
            await authorUi.ShowAsync();
        }
        #endregion




        /// <summary>
        /// A null item does nothing. This is the outcome when OpenSharedProject finds no matching
        /// id.
        /// </summary>
        private async void openByProjectItem(ProjectItem projectItem)
        {
            if (projectItem != null)
            {
                ProjectUi projectUi = new ProjectUi(MyUtils.instance().contentDialogService.GetContentPresenter(),
                                          projectItem);
                await projectUi.ShowAsync();
            }
        }

        // 打开分享的项目
        private void OpenSharedProject(List<ProjectItem> projectList)
        {
            // The share id is cleared before opening, whether or not a match was found. The share
            // is therefore handled by the first tab or pass that loads a published list, and only
            // once.
            if (!string.IsNullOrEmpty(MyUtils.instance().shareProjectId))
            {
                var sharedProject = projectList.FirstOrDefault(item => item._id == MyUtils.instance().shareProjectId);
                MyUtils.instance().shareProjectId = null;
                openByProjectItem(sharedProject);
            }
        }

        #region

        /// <summary>
        /// A manual refresh always passes clearCache true.
        /// </summary>
        private void RefreshBtn(object sender, RoutedEventArgs e)
        {
            initUi(true);
        }
        #endregion
        private void ResetSearch_MouseUp(object sender, MouseButtonEventArgs e)
        {
            AutoSuggestBox.Text = "";
        }

        /// <summary>
        /// 列表的 ScrollViewer 不滚动却会吞掉滚轮，交给外层页面滚动
        /// </summary>
        private void InnerScroll_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The new event is raised on the parent, not on sender, so it starts above this
            // ScrollViewer, and this handler does not see it again.
            e.Handled = true;
            ((UIElement)((FrameworkElement)sender).Parent).RaiseEvent(
                new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = MouseWheelEvent, Source = sender });
        }

        /// <summary>
        /// Copies a clicked hot-search word into the search box.
        /// </summary>
        private void ClickTab_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is System.Windows.Controls.TextBlock textBlock)
            {
                AutoSuggestBox.Text = textBlock.Text;
            }
        }

        #region
        /// <summary>
        /// Showing the checkboxes sets each item's IsChecked from the dictionary first.
        /// RestoreSelectionState then rebuilds SelectedProjects from the same dictionary.
        /// </summary>
        private void MultiSelectToggle_Checked(object sender, RoutedEventArgs e)
        {
            // 设置每个项目的复选框可见
            SetMultiSelectVisibility(Visibility.Visible);

            // 尝试恢复之前选择的项目
            RestoreSelectionState();
        }

        /// <summary>
        /// Only hides the checkboxes. SelectedProjects and the saved dictionary are kept.
        /// </summary>
        private void MultiSelectToggle_Unchecked(object sender, RoutedEventArgs e)
        {
            // 设置每个项目的复选框不可见
            SetMultiSelectVisibility(Visibility.Collapsed);
        }

        // 保存当前选中项目的状态
        private void SaveSelectionState()
        {
            // The dictionary is rebuilt from SelectedProjects, so it only ever holds true values.
            // Selecting ids a and b saves {"a":true,"b":true}, and an empty selection saves {},
            // which LoadSelectionStateFromCache then ignores.
            try
            {
                if (SelectedProjects.Count > 0)
                {
                    _projectSelectionState.Clear();
                    foreach (var project in SelectedProjects)
                    {
                        _projectSelectionState[project._id] = true;
                    }

                    // 将选择状态保存到缓存文件
                    CacheManager.instance().SaveToCache(CACHE_KEY_SELECTED_PROJECTS,
                        JsonConvert.SerializeObject(_projectSelectionState));
                }
                else
                {
                    _projectSelectionState.Clear();

                    // 清除缓存
                    CacheManager.instance().SaveToCache(CACHE_KEY_SELECTED_PROJECTS,
                        JsonConvert.SerializeObject(new Dictionary<string, bool>()));
                }
            }
            catch (Exception) { }
        }

        // 恢复之前保存的项目选择状态
        private void RestoreSelectionState()
        {
            // Only items in the current ProjectList are restored. After a search filter, hidden
            // saved items are left out of SelectedProjects.
            if (ProjectList == null) return;

            // 清除当前的选择
            SelectedProjects.Clear();

            // 根据保存的状态恢复选择
            foreach (var project in ProjectList)
            {
                if (_projectSelectionState.ContainsKey(project._id) && _projectSelectionState[project._id])
                {
                    SelectedProjects.Add(project);
                }
            }
        }

        // 设置项目多选可见性
        private void SetMultiSelectVisibility(Visibility visibility)
        {
            // IsCheckEnabled is only refreshed when showing, so items loaded while a batch runs
            // cannot be checked. GroupProjects rebuilds ProjectGroups from the same items after
            // the flags change.
            if (ProjectList != null)
            {
                foreach (var project in ProjectList)
                {
                    project.IsMultiSelectMode = (visibility == Visibility.Visible);

                    // 如果是显示状态，且项目在保存的选择状态中，则设置为选中
                    if (visibility == Visibility.Visible)
                    {
                        project.IsChecked = _projectSelectionState.ContainsKey(project._id) &&
                                           _projectSelectionState[project._id];
                        
                        // 如果批处理正在进行，禁用选择功能
                        project.IsCheckEnabled = !IsBatchRunning;
                    }
                }

                GroupProjects();
            }
        }

        private void ProjectCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox checkBox)
            {
                if (checkBox.Tag is ProjectItem project)
                {
                    // The Contains check keeps each project in SelectedProjects at most once, and
                    // saves only when the selection really grew.
                    if (!SelectedProjects.Contains(project))
                    {
                        SelectedProjects.Add(project);
                        SaveSelectionState();
                    }
                }
            }
        }

        private void ProjectCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox checkBox)
            {
                if (checkBox.Tag is ProjectItem project)
                {

                    // Remove does nothing when the project is absent, and the state is saved
                    // either way.
                    SelectedProjects.Remove(project);

                    SaveSelectionState();
                }
            }
        }
        /// <summary>
        /// Returns "-1" when no GPU is reported or the only entry is "CPU", and "0" for a single
        /// GPU. With several GPUs it returns the chosen index as a string, so picking the second of
        /// two gives "1". Cancel or closing the dialog returns null.
        /// </summary>
        private async Task<string> PromptSelectGpuAsync()
        {
            string[] gpuList = null;

            var tcs = new TaskCompletionSource<string[]>();
            // GetGPUSAsync reports through a callback. The TaskCompletionSource turns that
            // callback into an awaitable result.
            await NvidiaSmiHelper.instance().GetGPUSAsync((gpus) =>
            {
                tcs.SetResult(gpus);
            });
            gpuList = await tcs.Task;


            if (gpuList == null || gpuList.Length == 0)
            {
                return "-1";
            }
            else
            {
                if (gpuList.Length == 1)
                {
                    if (gpuList[0] == "CPU")
                    {
                        return "-1";
                    } else
                    {
                        return "0";
                    }
                }

                Window window = new Window
                {
                    Title = "选择显卡",
                    Width = 300,
                    Height = 150,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    ResizeMode = ResizeMode.NoResize
                };

                var panel = new StackPanel { Margin = new Thickness(10) };
                var comboBox = new ComboBox { Margin = new Thickness(0, 10, 0, 10) };

                for (int i = 0; i < gpuList.Length; i++)
                {
                    comboBox.Items.Add($"GPU {i}: {gpuList[i]}");
                }
                comboBox.SelectedIndex = 0;

                var buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
                var okButton = new System.Windows.Controls.Button { Content = "确定", Margin = new Thickness(0, 0, 10, 0), Width = 75 };
                var cancelButton = new System.Windows.Controls.Button { Content = "取消", Width = 75 };

                okButton.Click += (s, e) => { window.DialogResult = true; };
                cancelButton.Click += (s, e) => { window.DialogResult = false; };

                buttonPanel.Children.Add(okButton);
                buttonPanel.Children.Add(cancelButton);

                panel.Children.Add(comboBox);
                panel.Children.Add(buttonPanel);

                window.Content = panel;

                // ShowDialog blocks until DialogResult is set, and setting it from either button
                // closes the window. Closing through the title bar yields false.
                bool? dialogResult = await Application.Current.Dispatcher.InvokeAsync(() => window.ShowDialog());
                if (dialogResult == true)
                {
                    return comboBox.SelectedIndex.ToString();
                }

                return null;
            }
        }

        // 启动所有选中的项目
        private async Task StartSelectedProjects()
        {
            // An empty selection stops here with a message, before the user lookup or the GPU
            // prompt.
            if (SelectedProjects.Count == 0)
            {
                System.Windows.MessageBox.Show("请先选择要启动的项目", "提示");
                return;
            }

            // 获取当前用户
            var curUser = await HttpUtils.instance().GetUser();

            // 检查显卡并选择
            string selectedGpu = await PromptSelectGpuAsync();
            // Only a cancelled prompt (null) aborts. "-1" passes through as the GPU argument.
            if (string.IsNullOrEmpty(selectedGpu))
            {
                return; // 用户取消选择
            }

            // 遍历并启动每个选中的项目
            foreach (var project in SelectedProjects)
            {
                try
                {
                    // Projects are booted one after another. A failure shows a message and moves
                    // on to the next project.
                    await MyUtils.instance().BootProjectAsync(project, curUser, null, selectedGpu, null);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show($"启动项目 {project.Name} 时发生错误: {ex.Message}", "错误");
                }
            }

            // 标记批处理正在运行
            IsBatchRunning = true;

            // 取消"全选"状态，清除批量操作状态
            this.MultiSelectToggle.IsChecked = false;
        }

        // 停止所有选中的项目
        private async Task StopSelectedProjects()
        {
            // 获取当前用户
            var curUser = await HttpUtils.instance().GetUser();

            // 遍历并停止每个选中的项目
            foreach (var project in SelectedProjects)
            {
                try
                {
                    await MyUtils.instance().BootProjectAsync(project, curUser, null, null, null);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show($"停止项目 {project.Name} 时发生错误: {ex.Message}", "错误");
                }
            }

            // 重置批处理状态
            IsBatchRunning = false;

            // 取消"全选"状态
            this.MultiSelectToggle.IsChecked = false;
        }

        // 处理批量操作按钮点击
        private async void BatchActionButton_Click(object sender, RoutedEventArgs e)
        {
            // The action follows IsBatchRunning, which StartSelectedProjects and
            // StopSelectedProjects flip, together with the button's text and style.
            if (IsBatchRunning)
            {
                // 如果正在批处理中，则执行停止操作
                await StopSelectedProjects();
            }
            else
            {
                // 否则执行启动操作
                await StartSelectedProjects();
            }
        }

        #endregion
    }
}
