/*
 * Shows channel pictures in three groups picked by label1, label2 and label3, and keeps the main
 * window's layout in step. Each group fills stackPanel2 with DefPictureBox items whose Tag is a
 * running index across all groups, sized by ChannelList.ChannelCounts. Only the first group
 * scrolls, through startTag and LoadAlb. Before login, the third group puts a LoginPanel into the
 * main window instead, and loginShown stops Grid_MouseLeave from removing it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;

namespace AlleTo
{
    /// <summary>
    /// ChannelPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ChannelPanel : UserControl
    {
        /// <summary>
        /// Index of the first picture in the first group; the arrow handlers keep it between 0 and
        /// ChannelCounts[0] - 5.
        /// </summary>
        public int startTag = 0;
        /// <summary>
        /// True while a LoginPanel from label3 fills the main window's stackPanel1.
        /// </summary>
        public bool loginShown = false;
        public ChannelPanel()
        {
            InitializeComponent();
            // Opacity marks the selected group: 0.7 on its image and 0 on the others.
            image1.Opacity = 0.7;
            image2.Opacity = 0;
            image3.Opacity = 0;
            LoadAlb(0);
            label7.Content = GetSongList.currentchannel.channelName;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Without this check, moving the pointer off the panel would replace the LoginPanel
            // that label3 put in stackPanel1.
            if (loginShown == false)
            {
                MainWindow mwnd = (MainWindow)Application.Current.MainWindow;
                mwnd.stackPanel1.Children.Clear();
                mwnd.stackPanel1.Children.Add(mwnd.stackPanel2);
                mwnd.stackPanel1.Children.Add(mwnd.stackPanel3);
            }
        }
        private void LoadAlb(int startTag)
        {
            ChannelList channellist = new ChannelList();
            // A start outside 0 to ChannelCounts[0] - 5 leaves the pictures unchanged. The loop
            // runs to the group's last channel, so with ChannelCounts[0] = 10 and startTag = 3 it
            // adds Tags 3 to 9.
            if (startTag <= channellist.ChannelCounts[0] - 5 && startTag >= 0)
            {
                stackPanel2.Children.Clear();
                for (int i = startTag; i <= channellist.ChannelCounts[0] - 1; i++)
                {
                    DefPictureBox dpb = new DefPictureBox();
                    dpb.Tag = i;
                    stackPanel2.Children.Add(dpb);
                }
            }
        }


        private void label1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            loginShown = false;
            image1.Opacity = 0.7;
            image2.Opacity = 0;
            image3.Opacity = 0;
            // Only the first group scrolls, so the arrows are enabled here and disabled by the
            // other two groups.
            label5.IsEnabled = true;
            label6.IsEnabled = true;
            LoadAlb(0);
        }

        private void label2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            loginShown = false;
            image1.Opacity = 0;
            image2.Opacity = 0.7;
            image3.Opacity = 0;
            label5.IsEnabled = false;
            label6.IsEnabled = false;
            stackPanel2.Children.Clear();
            ChannelList channellist = new ChannelList();
            for (int i = 0; i <= channellist.ChannelCounts[1] - 1; i++)
            {
                DefPictureBox dpb = new DefPictureBox();
                // Tags continue after the first group: with counts 10 and 4, this group gets Tags
                // 10 to 13.
                dpb.Tag = i + channellist.ChannelCounts[0];
                stackPanel2.Children.Add(dpb);
            }
        }

        private void label3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (LoginPanel.HasLoginOn == false)
            {
                loginShown = true;
                MainWindow mwnd = (MainWindow)Application.Current.MainWindow;

                mwnd.stackPanel1.Children.Clear();
                LoginPanel lpe = new LoginPanel();
                mwnd.stackPanel1.Children.Add(lpe);
            }
            else
            {
                loginShown = false;
                image1.Opacity = 0;
                image2.Opacity = 0;
                image3.Opacity = 0.7;
                label5.IsEnabled = false;
                label6.IsEnabled = false;
                stackPanel2.Children.Clear();
                ChannelList channellist = new ChannelList();
                for (int i = 0; i <= channellist.ChannelCounts[2] - 1; i++)
                {
                    DefPictureBox dpb = new DefPictureBox();
                    // Tags follow both earlier groups, so with counts 10, 4 and 3 this group gets
                    // Tags 14 to 16.
                    dpb.Tag = i + channellist.ChannelCounts[0] + channellist.ChannelCounts[1];
                    stackPanel2.Children.Add(dpb);
                }
            }
        }

        /// <summary>
        /// MouseMove fires repeatedly while the pointer moves over the arrow, so each movement
        /// steps the list by one. At either end of the list startTag stays where it is.
        /// </summary>
        private void label5_MouseMove(object sender, MouseEventArgs e)
        {
            if (startTag <= 0) return;
            startTag--;
            LoadAlb(startTag);

        }

        private void label6_MouseMove(object sender, MouseEventArgs e)
        {
            // With ChannelCounts[0] = 10, startTag stops at 5, so the last step shows Tags 5 to 9.
            if (startTag >= new ChannelList().ChannelCounts[0] - 5) return;
            startTag++;
            LoadAlb(startTag);
        }

        private void stackPanel2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow mwnd = (MainWindow)Application.Current.MainWindow;
            // The cast needs stackPanel3's first child to be the PlayerPanel, or it throws.
            PlayerPanel playerpanel = (PlayerPanel)mwnd.stackPanel3.Children[0];
            // Dispatcher.Invoke holds the pool thread until the UI thread has restored stackPanel2
            // and stackPanel3, and only then does Next() run, still on the pool thread.
            ThreadPool.QueueUserWorkItem((state) =>
                {
                    this.Dispatcher.Invoke(new Action(() => 
                        {
                            mwnd.stackPanel1.Children.Clear();
                            mwnd.stackPanel1.Children.Add(mwnd.stackPanel2);
                            mwnd.stackPanel1.Children.Add(mwnd.stackPanel3);
                        }));
                    playerpanel.getsong.Next();
                    
                });
               
        }
    }
}
