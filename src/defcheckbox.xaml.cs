/*
 * A toggle switch: a left click on the grid flips the public isChecked flag, plays the On2Off or
 * Off2On storyboard from the control's resources, and shifts label3 to one side by its margin. On
 * load the margin is set from the flag, so a value given before loading shows correctly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace AlleTo
{
    /// <summary>
    /// defcheckbox.xaml 的交互逻辑
    /// </summary>
    public partial class DefCheckBox : UserControl
    {
        /// <summary>
        /// Read only on load and on click, so setting it later doesn't move the label until the
        /// next click.
        /// </summary>
        public bool isChecked;
        public DefCheckBox()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(UpdateCheckBox);
        }
        public void UpdateCheckBox(object sender, RoutedEventArgs e)
        {
            // True sets a 35 left margin, which pushes the label right; false sets a 35 right
            // margin, which pushes it left.
            if (isChecked)
                label3.Margin = new Thickness(35, 0, 0, 0);
            else
                label3.Margin = new Thickness(0, 0, 35, 0);
        }
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (isChecked)
            {
                isChecked = false;
                Storyboard storyboard = (Storyboard)this.Resources["On2Off"];
                storyboard.Begin();
                // The margin is set directly as well as by the storyboard, using the values
                // UpdateCheckBox uses.
                label3.Margin = new Thickness(0, 0, 35, 0);
            }
            else
            {
                isChecked = true;
                Storyboard storyboard = (Storyboard)this.Resources["Off2On"];
                storyboard.Begin();
                label3.Margin = new Thickness(35, 0, 0, 0);
            }
        }
    }
}
