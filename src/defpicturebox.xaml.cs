/*
 * A clickable channel tile whose Tag is an int index into a ChannelList. On load it shows that
 * channel's image and name. A click saves the previous channel, builds the new current channel
 * with a type taken from the index, and clears GenePanel.context. Hovering plays the gridScale
 * storyboard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace AlleTo
{
    /// <summary>
    /// defpicturebox.xaml 的交互逻辑
    /// </summary>
    public partial class DefPictureBox : UserControl
    {
        /// <summary>
        /// Each tile makes its own ChannelList, and Tag indexes its ChannelLists.
        /// </summary>
        ChannelList channellist = new ChannelList();
        public DefPictureBox()
        {
            InitializeComponent();
        }
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //保留上个频道
            GetSongList.lastchannel = GetSongList.currentchannel;
            int channelType;
            // ChannelCounts splits the indexes into consecutive blocks. With counts of 5 and 3,
            // indexes 0–4 are type 0, 5–7 are type 1, and 8 and up are type 2.
            if ((int)this.Tag < channellist.ChannelCounts[0])
                channelType = 0;
            else
                if ((int)this.Tag < channellist.ChannelCounts[0] + channellist.ChannelCounts[1])
                    channelType = 1;
                else
                    channelType = 2;
            //传频道信息
            GetSongList.currentchannel = new Channel(channelType, channellist.ChannelLists[(int)this.Tag].channelNo, channellist.ChannelLists[(int)this.Tag].channelName);
            GenePanel.context = "";
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            string channelname = channellist.ChannelLists[(int)this.Tag].channelName;
            // A relative pack URI, so the image must be a resource named Images/<channel name>.jpg
            // in the AlleTo assembly.
            ImageSource iSource = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"/AlleTo;component/Images/" + channelname + ".jpg", UriKind.Relative));
            image2.Source = iSource;
            label1.Content = channelname;
        }

        private void UserControl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Storyboard storyboard = (Storyboard)this.Resources["gridScale"];
            storyboard.Begin();
       }
    }
}
