/*
 * Switches what stackPanel1 of the main window shows: leaving the grid while logged in brings back
 * stackPanel2 and stackPanel3, and the button logs out and shows a new LoginPanel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlleTo
{
    /// <summary>
    /// Interaction logic for LogoutPanel.xaml
    /// </summary>
    public partial class LogoutPanel : UserControl
    {
        public LogoutPanel()
        {
            InitializeComponent();
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Guarded by the shared flag, so after logout the login panel stays when the mouse
            // leaves.
            if (LoginPanel.HasLoginOn)
            {
                MainWindow mwnd = Application.Current.MainWindow as MainWindow;
                mwnd.stackPanel1.Children.Clear();
                mwnd.stackPanel1.Children.Add(mwnd.stackPanel2);
                mwnd.stackPanel1.Children.Add(mwnd.stackPanel3);
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // A fresh empty container replaces the held cookies before SaveCookies runs, so that
            // call sees no cookies.
            ConnectionBase.cc = new System.Net.CookieContainer(1000, 1000, 100000);
            ConnectionBase.SaveCookies();
            LoginPanel.HasLoginOn = false;
            MainWindow mwnd = Application.Current.MainWindow as MainWindow;
            mwnd.stackPanel1.Children.Clear();
            LoginPanel nextPanel = new LoginPanel();
            mwnd.stackPanel1.Children.Add(nextPanel);
        }
    }
}
