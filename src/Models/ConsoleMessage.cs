/*
 * One line of process output, with its stream type and the time it was recorded.
 */
using System;

namespace Wpf.Ui.Demo.Mvvm.Models
{
    public class ConsoleMessage
    {
        public string Message { get; set; }
        /// <summary>
        /// "output" 或 "error"
        /// </summary>
        public string Type { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
