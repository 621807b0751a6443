/*
 * Leaves the mini layout and restores the main window: it sets the static `BeforeMini`, puts
 * `stackPanel2` and `stackPanel3` back into `stackPanel1`, and resizes the window to 512 by 256,
 * no longer topmost.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace AlleTo
{
    /// <summary>
    /// MiniPanel.xaml 的交互逻辑
    /// </summary>
    public partial class MiniPanel : UserControl
    {
        public static bool BeforeMini = false;
        public MiniPanel()
        {
            InitializeComponent();
        }
        #region APP Element
        /// <summary>
        /// Read by a field initializer when this panel is constructed, so the main window must
        /// already be set by then.
        /// </summary>
        MainWindow mwnd = App.Current.MainWindow as MainWindow;
        #endregion
        #region Panel Interface
        public void image6_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BeforeMini = true;
            
            mwnd.stackPanel1.Children.Clear();
            mwnd.stackPanel1.Children.Add(mwnd.stackPanel2);
            mwnd.stackPanel1.Children.Add(mwnd.stackPanel3);
            mwnd.Height = 256; mwnd.Width = 512;
            // Centres the window in the work area, since 256 and 128 are half of the new width and
            // height.
            mwnd.Topmost = false; mwnd.Left = SystemParameters.WorkArea.Width / 2 - 256; mwnd.Top = SystemParameters.WorkArea.Height / 2 - 128;
            // A right margin of 256 leaves the left 256 pixels as the taskbar thumbnail.
            mwnd.taskbar1.ThumbnailClipMargin = new Thickness(0, 0, 256, 0);
        }
        #endregion
    }
}
