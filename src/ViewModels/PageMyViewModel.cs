/*
 * Backs the My page, which lists installed projects and offers open, edit, delete, check and run
 * actions for them. Refresh fetches the published project list through HttpUtils, reusing any list
 * already loaded. It keeps only projects whose folder exists under the install directory. Refresh
 * runs when the list view is assigned and whenever onPageMy is emitted. Every action looks up the
 * project by _id in that filtered list, so keys of projects not installed are ignored.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using Wpf.Ui.Demo.Mvvm.Helpers;
using Wpf.Ui.Demo.Mvvm.Models;
using Wpf.Ui.Demo.Mvvm.Views.Windows;

namespace Wpf.Ui.Demo.Mvvm.ViewModels
{
    /// <summary>
    /// 我的：已安装的项目
    /// </summary>
    public partial class PageMyViewModel : ObservableObject
    {
        private List<ProjectItem> _projects = new List<ProjectItem>();

        private ListView _myListView;
        public ListView myListView
        {
            get { return _myListView; }
            set
            {
                _myListView = value;
                // Assigning the view fills it right away.
                Refresh();
            }
        }

        public PageMyViewModel()
        {
            // The subscription is never removed; this view model is a container singleton, so one
            // handler stays attached.
            EventMgr.instance().onPageMy += Refresh;
        }

        /// <summary>
        /// 项目目录，与列表页判断是否已安装的规则一致
        /// </summary>
        private static string ProjectPath(ProjectItem item)
        {
            var aiPath = MyUtils.instance().getAiPath();
            // Example: with install path ...\AiBox and WorkPath sd, a ComfyUI project lives in
            // AiBox\comfyui\workflow\sd and any other project in AiBox\sd.
            return item.IsComfyui ? Path.Combine(aiPath, "comfyui", "workflow", item.WorkPath) : Path.Combine(aiPath, item.WorkPath);
        }

        private async void Refresh()
        {
            var list = await HttpUtils.instance().GetProjects(GlobalData.PublishProjectUrl, false);
            // WorkPath is checked first so Path.Combine never receives null. A failed fetch yields
            // an empty list.
            _projects = list?.Where(p => p.WorkPath != null && Directory.Exists(ProjectPath(p))).ToList() ?? new List<ProjectItem>();
            if (myListView != null)
            {
                myListView.ItemsSource = _projects;
            }
        }

        private ProjectItem Find(string key)
        {
            return _projects.FirstOrDefault(p => p._id == key);
        }

        public void OnOpenPath(string key)
        {
            var project = Find(key);
            if (project != null)
            {
                // The path is quoted so folders with spaces reach explorer as one argument.
                Process.Start("explorer.exe", "\"" + ProjectPath(project) + "\"");
            }
        }

        public void EditProject(string key)
        {
            var project = Find(key);
            if (project != null)
            {
                // The project is put into the shared uiSendData under projectItem before a new
                // edit window is shown, and the entry stays there afterwards.
                MyUtils.instance().uiSendData["projectItem"] = project;
                MyUtils.instance().windowsProviderService.Show<ProjectEditWindow>();
            }
        }

        public void OnDelete(string key)
        {
            var project = Find(key);
            if (project == null ||
                MessageBox.Show($"确定删除 {project.Name} 及其全部文件？", "删除项目", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            {
                return;
            }
            try
            {
                // The folder is deleted recursively. A failure is shown in a message box, and the
                // lists are refreshed either way.
                Directory.Delete(ProjectPath(project), true);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "删除失败");
            }
            Refresh();
            // onEventRefreshList subscribers are notified with null data.
            EventMgr.instance().emitEventRefreshList(null);
        }

        /// <summary>
        /// 检测环境：目录大小与各启动文件是否存在
        /// </summary>
        public async void CheckEnvs(string key)
        {
            var project = Find(key);
            if (project == null) return;
            var path = ProjectPath(project);
            // The size text comes from FolderHelper. Each button then adds one line telling
            // whether its CommandFile exists anywhere under the folder, and a null CommandFile
            // reads as not found.
            var info = new StringBuilder($"占用空间：{await FolderHelper.GetFormattedDirectorySizeAsync(path)}\n");
            foreach (var button in project.Buttons)
            {
                var found = MyUtils.instance().FindFileInDirectory(path, button.CommandFile) != null;
                info.AppendLine($"{button.Name}：{button.CommandFile} {(found ? "已找到" : "未找到")}");
            }
            MessageBox.Show(info.ToString(), "环境检测");
        }

        /// <summary>
        /// tag 为显卡序号时启动，为空时停止
        /// </summary>
        public async void OnRun(string key, string tag)
        {
            var project = Find(key);
            if (project != null)
            {
                // No button is chosen here, so the project's first button is used and no port is
                // passed.
                await MyUtils.instance().BootProjectAsync(project, HttpUtils.instance().CurUser, null, tag, null);
            }
        }

        public void OnOpenAiPath()
        {
            // getAiPath creates the install directory if needed, so explorer is given an existing
            // folder.
            Process.Start("explorer.exe", "\"" + MyUtils.instance().getAiPath() + "\"");
        }
    }
}
