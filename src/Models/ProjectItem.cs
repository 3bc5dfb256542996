/*
 * Holds one project as exchanged with the server and drives its card in the UI. Plain properties
 * map to JSON fields and raise no change notifications. The four ObservableProperty fields
 * generate notifying properties such as Downloaded and IsChecked for download state and
 * multi-select. JsonIgnore keeps that state out of serialized projects. PosterPathImage is
 * recomputed on every read: a null or empty Poster gets null from GetCachedPath and falls to the
 * default poster, while an uncached URL is returned as is.
 */
using System.Collections.Generic;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using Wpf.Ui.Demo.Mvvm.Helpers;

namespace Wpf.Ui.Demo.Mvvm.Models
{
    /// <summary>
    /// 项目信息，字段名与服务端 JSON 一致
    /// </summary>
    public partial class ProjectItem : ObservableObject
    {
        /// <summary>
        /// This is the key used to find projects in lists and to record their running processes.
        /// </summary>
        public string _id { get; set; }
        public string Name { get; set; }
        public string intro { get; set; }
        /// <summary>
        /// 安装目录下的项目文件夹
        /// </summary>
        public string WorkPath { get; set; }
        public string LocalPath { get; set; }
        /// <summary>
        /// 1 = 已发布
        /// </summary>
        public int Status { get; set; }
        public bool digital_human { get; set; }
        public bool IsComfyui { get; set; }
        public string digital_type { get; set; }
        public int ZIndex { get; set; }
        /// <summary>
        /// It defaults to an empty list, so a project whose JSON lacks this field can still be
        /// enumerated.
        /// </summary>
        public List<ButtonInfo> Buttons { get; set; } = new List<ButtonInfo>();
        public string Poster { get; set; }
        public string PosterVideo { get; set; }
        public string price { get; set; }
        public int Views { get; set; }
        public string Nickname { get; set; }
        public string ProfilePicturePath { get; set; }
        public string CurUsePrice { get; set; }
        public string CurUsePrice2 { get; set; }
        public string Tutorial { get; set; }
        public string Github { get; set; }
        /// <summary>
        /// 发布者
        /// </summary>
        public User user { get; set; }

        [ObservableProperty]
        [property: JsonIgnore]
        private Visibility downloaded = Visibility.Collapsed;

        [ObservableProperty]
        [property: JsonIgnore]
        private bool isChecked;

        [ObservableProperty]
        [property: JsonIgnore]
        private bool isCheckEnabled = true;

        [ObservableProperty]
        [property: JsonIgnore]
        private bool isMultiSelectMode;

        /// <summary>
        /// 封面：优先本地缓存，其次网络地址，最后默认封面
        /// </summary>
        [JsonIgnore]
        public string PosterPathImage =>
            CacheFile.instance().GetCachedPath(Poster) ?? (string.IsNullOrEmpty(Poster) ? GlobalData.DefaultPoster : Poster);
    }
}
