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
            // Only when signed in; otherwise the sign-in panel stays shown.
            if (LoginPanel.HasLoginOn)
            {
                MainWindow m = Application.Current.MainWindow as MainWindow;
                // Clearing first detaches stackPanel2 and stackPanel3, since adding an element
                // that still has a parent throws.
                m.stackPanel1.Children.Clear();
                m.stackPanel1.Children.Add(m.stackPanel2);
                m.stackPanel1.Children.Add(m.stackPanel3);
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Replaced before saving, so the emptied set overwrites the stored cookies.
            ConnectionBase.cc = new System.Net.CookieContainer(1000, 1000, 100000);
            ConnectionBase.SaveCookies();
            LoginPanel.HasLoginOn = false;
            MainWindow m = Application.Current.MainWindow as MainWindow;
            m.stackPanel1.Children.Clear();
            LoginPanel stackPanel1 = new LoginPanel();
            m.stackPanel1.Children.Add(stackPanel1);
        }
    }
}
