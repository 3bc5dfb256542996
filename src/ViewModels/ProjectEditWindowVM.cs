/*
 * Edit view model: it takes its project from the MyUtils hand-off dictionary when it is built, and
 * the generated SaveCommand publishes that project through HttpUtils and shows the result.
 */
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Wpf.Ui.Demo.Mvvm.Helpers;
using Wpf.Ui.Demo.Mvvm.Models;

namespace Wpf.Ui.Demo.Mvvm.ViewModels
{
    public partial class ProjectEditWindowVM : ObservableObject
    {
        /// <summary>
        /// 要编辑的项目，由 uiSendData["projectItem"] 传入
        /// </summary>
        [ObservableProperty]
        private ProjectItem project;

        public ProjectEditWindowVM()
        {
            // Remove consumes the entry, so it is read only once; when there is no entry, Project
            // stays null.
            if (MyUtils.instance().uiSendData.Remove("projectItem", out var item))
            {
                Project = (ProjectItem)item;
            }
        }

        [RelayCommand]
        private async Task Save()
        {
            var ok = await HttpUtils.instance().PublishProject(Project);
            MessageBox.Show(ok ? "保存成功" : "保存失败，请稍后再试", "提示");
        }
    }
}
