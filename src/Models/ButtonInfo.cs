/*
 * One launch option of a project: a command file or string, or a cloud URL opened in the browser
 * instead of a local start, plus the messages its process printed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace Wpf.Ui.Demo.Mvvm.Models
{
    /// <summary>
    /// 项目的启动按钮
    /// </summary>
    public class ButtonInfo
    {
        public string Name { get; set; }
        public string CommandFile { get; set; }
        public string CommandStr { get; set; }
        public List<int> InnerCommands { get; set; }
        public string CloudUrl { get; set; }

        /// <summary>
        /// 进程输出
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<ConsoleMessage> ConsoleOutput { get; } = new ObservableCollection<ConsoleMessage>();

        /// <summary>
        /// Adding raises CollectionChanged, so a bound view shows the line. The collection is not
        /// serialized and starts empty on each deserialized button.
        /// </summary>
        public void AddConsoleMessage(ConsoleMessage msg)
        {
            ConsoleOutput.Add(msg);
        }
    }
}
