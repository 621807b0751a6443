/*
 * Shows seven help pages one at a time, with a row of seven indicator images marking the current
 * page. The next and previous handlers step `helppage` by one and undo the step when it would
 * leave 1..`helpcount`, while each indicator's handler jumps straight to its page. Every
 * successful change goes through `UpdateHelp`, which swaps the page image, moves the selected mark
 * from `lasthelppage` to `helppage` and replays the fade storyboards. Moving the pointer out of
 * the grid puts `stackPanel2` and `stackPanel3` back into the main window's `stackPanel1`.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;

namespace AlleTo
{
    /// <summary>
    /// HelpPanel.xaml 的交互逻辑
    /// </summary>
    public partial class HelpPanel : UserControl
    {
        /// <summary>
        /// Current page, 1-based, kept within 1..`helpcount` by the step handlers.
        /// </summary>
        int helppage = 1;
        /// <summary>
        /// Must equal the length of `imagebut`, since `UpdateHelp` indexes that array with
        /// `helppage - 1`.
        /// </summary>
        int helpcount = 7;
        /// <summary>
        /// Page whose indicator `UpdateHelp` resets to unselected; each handler records it before
        /// changing `helppage`.
        /// </summary>
        int lasthelppage = 1;
        Image[] imagebut;
        public HelpPanel()
        {
            InitializeComponent();
            // Indicators in page order, so page 5 maps to index 4, which is `image8`.
            imagebut = new Image[] {image3,image4,image5,image6,image8,image9,image10};
        }
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            MainWindow mwnd = App.Current.MainWindow as MainWindow;
            mwnd.stackPanel1.Children.Clear();
            mwnd.stackPanel1.Children.Add(mwnd.stackPanel2);
            mwnd.stackPanel1.Children.Add(mwnd.stackPanel3);
        }

        private void image7_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lasthelppage = helppage;
            // On page 7, the step gives 8, which exceeds `helpcount`, so it is undone and nothing
            // is redrawn.
            helppage++;
            if (helppage <= helpcount)
            {
                UpdateHelp();
            }
            else
            {
                helppage--;
            }
        }

        private void image2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lasthelppage = helppage;
            // On page 1, the step gives 0, so it is undone and the page stays put.
            helppage--;
            if (helppage >= 1)
            {
                UpdateHelp();
            }
            else
            {
                helppage++;
            }
        }

        private void grid_Loaded(object sender, RoutedEventArgs e)
        {
            Storyboard sb = (Storyboard)this.Resources["OpacityInc"];
            sb.Begin();
        }
        private void UpdateHelp()
        {
            image1.Source = new BitmapImage(new Uri(@"/AlleTo;component/Images/help"+helppage.ToString()+".png", UriKind.Relative));
            // The unselected image is set before the selected one, so clicking the indicator of
            // the current page still leaves it marked as selected.
            imagebut[lasthelppage - 1].Source = new BitmapImage(new Uri(@"/AlleTo;component/Images/Unselected.png", UriKind.Relative));
            imagebut[helppage - 1].Source = new BitmapImage(new Uri(@"/AlleTo;component/Images/selected.png", UriKind.Relative));
            // `OpacityDec` is begun before `OpacityInc`, both taken from this control's resources.
            Storyboard sb1 = (Storyboard)this.Resources["OpacityDec"];
            sb1.Begin();
            Storyboard sb2 = (Storyboard)this.Resources["OpacityInc"];
            sb2.Begin();
        }

        private void image3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lasthelppage = helppage;
            helppage = 1;
            UpdateHelp();
        }

        private void image4_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lasthelppage = helppage;
            helppage = 2;
            UpdateHelp();
        }

        private void image5_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lasthelppage = helppage;
            helppage = 3;
            UpdateHelp();
        }

        private void image6_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lasthelppage = helppage;
            helppage = 4;
            UpdateHelp();
        }

        private void image8_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lasthelppage = helppage;
            helppage = 5;
            UpdateHelp();
        }

        private void image9_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lasthelppage = helppage;
            helppage = 6;
            UpdateHelp();
        }

        private void image10_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lasthelppage = helppage;
            helppage = 7;
            UpdateHelp();
        }

    }
}
