/*
 * Opens a window whose web browser goes to the address in SearchPanel.mvurl when the window is
 * built; if that address is null or empty, the browser stays blank.
 */
using System;
using System.Windows;

namespace AlleTo
{
    /// <summary>
    /// 播放当前歌曲MV的窗口，地址由SearchPanel.CanFollowMV给出
    /// </summary>
    public partial class MVWindow : Window
    {
        public MVWindow()
        {
            InitializeComponent();
            if (!string.IsNullOrEmpty(SearchPanel.mvurl))
                webBrowser1.Navigate(new Uri(SearchPanel.mvurl, UriKind.Absolute));
        }
    }
}
