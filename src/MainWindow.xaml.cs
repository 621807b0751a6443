/*
 * Builds the main window and creates the tray icon, which other panels reach through the static
 * notifyIcon. It puts an operation panel in stackPanel2 and a player panel in stackPanel3. The
 * three thumbnail handlers forward to the player panel's own click handlers, passing null for the
 * mouse event arguments.
 */
using System.Windows;

namespace AlleTo
{
    /// <summary>
    /// 主窗口，软件启动时创建，承载操作面板和播放面板
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 托盘图标，播放面板在其上显示提示并更新当前歌曲
        /// </summary>
        public static System.Windows.Forms.NotifyIcon notifyIcon;

        /// <summary>
        /// 托盘图标须在播放面板之前创建；播放面板读取MainWindow和bkimage，所以在InitializeComponent之后创建
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            notifyIcon.Icon = System.Drawing.SystemIcons.Application;
            notifyIcon.Text = Title;
            notifyIcon.Visible = true;
            stackPanel2.Children.Add(new OperationPanel());
            stackPanel3.Children.Add(new PlayerPanel());
        }

        private PlayerPanel Player
        {
            // Relies on the player panel being the first child of stackPanel3, as the constructor
            // adds it; anything inserted before it makes this cast fail.
            get { return (PlayerPanel)stackPanel3.Children[0]; }
        }

        private void PlayThumbNail_Click(object sender, System.EventArgs e)
        {
            Player.image4_MouseLeftButtonDown(sender, null);
        }

        private void LikeThumbNail_Click(object sender, System.EventArgs e)
        {
            Player.image6_MouseLeftButtonDown(sender, null);
        }

        private void UnlikeThumbNail_Click(object sender, System.EventArgs e)
        {
            Player.image7_MouseLeftButtonDown(sender, null);
        }
    }
}
