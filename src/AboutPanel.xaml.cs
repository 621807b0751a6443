/*
 * An about panel for the main window. Moving the mouse out of its grid swaps the panel out of the
 * main window's stackPanel1 and puts stackPanel2 and stackPanel3 back. Its hyperlinks open web
 * addresses through the shell.
 */
namespace AlleTo {
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    
    
    /// <summary>
    /// AboutPanel.xaml 的交互逻辑
    /// </summary>
    public partial class AboutPanel : System.Windows.Controls.UserControl {
        
        public AboutPanel() {
            InitializeComponent();
        }
        
        private void Grid_MouseLeave(object sender, MouseEventArgs e) {
            MainWindow mwnd = (MainWindow)Application.Current.MainWindow;
            // Clearing first removes this panel, and stops stackPanel2 or stackPanel3 being added
            // while it is still a child, which WPF rejects.
            mwnd.stackPanel1.Children.Clear();
            mwnd.stackPanel1.Children.Add(mwnd.stackPanel2);
            mwnd.stackPanel1.Children.Add(mwnd.stackPanel3);
        }
        
        private void Hyperlink_Click(object sender, RoutedEventArgs e) {
            // The string has no scheme, so the shell decides how to open it.
            Process.Start("www.software-site.example/player");
        }
        
        private void Hyperlink_Click_1(object sender, RoutedEventArgs e) {
            Process.Start("http://www.douban.fm");
        }
        
        private void Hyperlink_Click_2(object sender, RoutedEventArgs e) {
            Process.Start("www.software-site.example/player/?post=540");
        }
    }
}
