/*
 * Shows the running assembly's version at once. After a background fetch from the update site
 * finishes, it also shows the newest published version or a failure note. The fetch runs on a
 * thread-pool thread, and its result reaches the label through the dispatcher, because only the UI
 * thread may touch the label. CheckUpdate does the same fetch synchronously for callers outside
 * the panel.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlleTo
{
    /// <summary>
    /// UpdatePanel.xaml 的交互逻辑，显示当前版本和最新版本
    /// </summary>
    public partial class UpdatePanel : UserControl
    {
        private const string VersionUrl = "http://www.software-site.example/player/version";

        public UpdatePanel()
        {
            InitializeComponent();
            label1.Content = "当前版本：" + Assembly.GetExecutingAssembly().GetName().Version;
            ThreadPool.QueueUserWorkItem(state =>
            {
                Version newest = NewestVersion();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    label2.Content = newest == null ? "最新版本：获取失败，请检查网络！" : "最新版本：" + newest;
                }));
            });
        }

        /// <summary>
        /// 从软件网站获取最新版本号，失败时返回null
        /// </summary>
        private static Version NewestVersion()
        {
            string reply = new ConnectionBase().Get(VersionUrl);
            Version newest;
            return Version.TryParse((reply ?? "").Trim(), out newest) ? newest : null;
        }

        /// <summary>
        /// 最新版本比当前运行的版本新时返回true，获取失败时返回false
        /// </summary>
        public static bool CheckUpdate()
        {
            Version newest = NewestVersion();
            return newest != null && newest > Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("www.software-site.example/player");
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // This is the same restore of stackPanel1 as in SettingPanel. Clear must precede the
            // adds, since an element can have only one parent.
            MainWindow mwnd = (MainWindow)Application.Current.MainWindow;
            mwnd.stackPanel1.Children.Clear();
            mwnd.stackPanel1.Children.Add(mwnd.stackPanel2);
            mwnd.stackPanel1.Children.Add(mwnd.stackPanel3);
        }
    }
}
