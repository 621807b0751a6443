/*
 * Shows the saved settings on five check boxes and a volume slider. When the mouse leaves the
 * panel's grid, it writes them back to the application settings. Leaving also replaces whatever
 * stackPanel1 held with stackPanel2 and stackPanel3.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlleTo
{
    /// <summary>
    /// SettingPanel.xaml 的交互逻辑，离开面板时保存各项设置
    /// </summary>
    public partial class SettingPanel : UserControl
    {
        public SettingPanel()
        {
            InitializeComponent();
            // isChecked must be set before the boxes load, since Loaded places the knob from it.
            defCheckBox1.isChecked = Properties.Settings.Default.RememberChannel;
            defCheckBox2.isChecked = Properties.Settings.Default.AutoChangeBKGround;
            defCheckBox3.isChecked = Properties.Settings.Default.MiniShowInTask;
            defCheckBox4.isChecked = Properties.Settings.Default.OpenAero;
            defCheckBox5.isChecked = Properties.Settings.Default.RememberUserInfo;
            slider1.Value = Properties.Settings.Default.DefaultVolume;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            Properties.Settings.Default.RememberChannel = defCheckBox1.isChecked;
            Properties.Settings.Default.AutoChangeBKGround = defCheckBox2.isChecked;
            Properties.Settings.Default.MiniShowInTask = defCheckBox3.isChecked;
            Properties.Settings.Default.OpenAero = defCheckBox4.isChecked;
            Properties.Settings.Default.RememberUserInfo = defCheckBox5.isChecked;
            Properties.Settings.Default.DefaultVolume = slider1.Value;
            // All six values are written and saved on every leave, even when none of them changed.
            Properties.Settings.Default.Save();
            MainWindow mwnd = (MainWindow)Application.Current.MainWindow;
            // Clear comes first because a WPF element can have only one parent. Adding stackPanel2
            // while it is still a child of stackPanel1 would throw.
            mwnd.stackPanel1.Children.Clear();
            mwnd.stackPanel1.Children.Add(mwnd.stackPanel2);
            mwnd.stackPanel1.Children.Add(mwnd.stackPanel3);
        }
    }
}
