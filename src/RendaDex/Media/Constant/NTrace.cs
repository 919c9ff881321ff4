/*
 * Writes timestamped, app-tagged lines to every System.Diagnostics Trace listener and lets callers
 * attach a log file or a WinForms TextBox as a listener. LogAppMessage formats the message,
 * prefixes the local time and the app tag, and sends it through Trace.WriteLine. The error
 * overloads funnel into it with an ERROR prefix, and LogError tags with this assembly's name.
 * Trace.Listeners is process-wide, so a listener added anywhere receives every later line.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace RendaDex.Media.Constant
{
    /// <summary>
    /// 跟踪日志：每行带时间和程序名，写入 Trace 的所有监听器
    /// </summary>
    public static class NTrace
    {
        /// <summary>
        /// 日志文件 name.log，位于程序集目录
        /// </summary>
        public static void AddFileListeners(string name)
        {
            // AutoFlush pushes each line to the file at once, so the log can be read while the
            // process runs.
            Trace.AutoFlush = true;
            Trace.Listeners.Add(new TextWriterTraceListener(Path.Combine(FileHelper.AssemblyFolder, name + ".log"), name));
        }

        /// <summary>
        /// 日志行显示到文本框（也可从其他线程写入）；每个文本框只加一次
        /// </summary>
        public static void AddTextBoxListeners(TextBox textBox)
        {
            foreach (var listener in Trace.Listeners)
            {
                // Comparison is by reference, so a second call for the same box adds nothing.
                if (listener is TextBoxTraceListener && ((TextBoxTraceListener)listener).textBox == textBox) return;
            }
            Trace.Listeners.Add(new TextBoxTraceListener(textBox));
        }

        public static void LogAppMessage(string app, string format, params object[] args)
        {
            Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}", DateTime.Now, app, string.Format(format, args)));
        }

        public static void LogAppError(string app, string message)
        {
            LogAppMessage(app, "ERROR {0}", message);
        }

        public static void LogAppError(string app, Exception e)
        {
            LogAppError(app, e.ToString());
        }

        public static void LogError(Exception e)
        {
            LogAppError(typeof(NTrace).Assembly.GetName().Name, e);
        }

        private class TextBoxTraceListener : TraceListener
        {
            internal readonly TextBox textBox;

            public TextBoxTraceListener(TextBox textBox)
            {
                this.textBox = textBox;
            }

            public override void Write(string message)
            {
                if (textBox.IsDisposed) return;
                // BeginInvoke queues AppendText on the box's UI thread without waiting, so a
                // worker thread never blocks on the UI. A box that is already disposed is skipped.
                if (textBox.InvokeRequired) textBox.BeginInvoke(new Action<string>(textBox.AppendText), message);
                else textBox.AppendText(message);
            }

            public override void WriteLine(string message)
            {
                Write(message + Environment.NewLine);
            }
        }
    }
}
