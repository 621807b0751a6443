/*
 * Menu of eight icons, each opening a panel in the main window's `stackPanel1`. The icons start
 * invisible; entering the grid shows them dimmed at `sopacity`, and hovering one brings it to full
 * opacity and shows its caption, taken from `Tag`, in `label1`. Each click handler clears
 * `stackPanel1` and adds a newly created panel. The login icon first fetches a web page on a
 * thread-pool thread. It parses the account block with regular expressions and stores the result
 * in `LoginPanel`'s static fields, then switches to the UI thread to show either `LoginPanel` or
 * `LogoutPanel`.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading;
using System.Text.RegularExpressions;

namespace AlleTo
{
    /// <summary>
    /// OperationPanel.xaml 的交互逻辑
    /// </summary>
    public partial class OperationPanel : UserControl
    {
        public OperationPanel()
        {
            InitializeComponent();
            // `ImageCell` and `stringCell` are parallel by index, so `image1` gets the first
            // caption; the loop in `UserControl_Loaded` assumes both hold 8 entries.
            ImageCell = new Image[8] { image1, image2, image3, image4, image5, image6, image7, image8 };
            stringCell = new string[8] {"频道选择", "搜索音乐", "音乐基因", "登录", "设置", "帮助", "更新", "关于"};
            // Icons stay invisible until the pointer enters the grid.
            SetOpacity(0);
        }
        private Image[] ImageCell;
        private string[] stringCell;
        /// <summary>
        /// Opacity of icons that are shown but not hovered.
        /// </summary>
        private float sopacity = 0.600f;
        public void SetOpacity(float opacity)
        {
            foreach (var item in ImageCell)
            {
                item.Opacity = opacity;
            }
        }
        
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < 8; i++) 
            {
                ImageCell[i].MouseEnter += new MouseEventHandler(Elem_MouseEnter);
                ImageCell[i].MouseLeave += new MouseEventHandler(Elem_MouseLeave);
                // `Elem_MouseEnter` reads this caption back for `label1`.
                ImageCell[i].Tag = stringCell[i];
            }
        }
        private void Elem_MouseEnter(object sender, MouseEventArgs e)
        {
            Point pos = e.GetPosition(this);
            // An enter reported with the left button up at a position whose coordinates sum to 1
            // or less, such as (0,0), is ignored, so the icon and label stay unchanged.
            if (e.LeftButton == MouseButtonState.Released && pos.X + pos.Y <= 1) return;
            Image imgElem = sender as Image;
            imgElem.Opacity = 1;
            label1.Content = imgElem.Tag.ToString();
        }

        private void Elem_MouseLeave(object sender, MouseEventArgs e)
        {
            Image imgElem = sender as Image;
            // Goes back to the dimmed level, not to 0, because the pointer is still inside the
            // grid.
            imgElem.Opacity = sopacity;
            label1.Content = "";
        }
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            Point pos = e.GetPosition(this);
            // The same guard as in `Elem_MouseEnter` applies here, so such an event changes
            // neither the background nor the icons.
            if (e.LeftButton == MouseButtonState.Released && pos.X + pos.Y <= 1) return;
            MainWindow mwnd = App.Current.MainWindow as MainWindow;
            mwnd.stackPanel2.Background = new SolidColorBrush(Colors.Transparent);
            SetOpacity(sopacity);

            Grid gridElem = sender as Grid;
            gridElem.ShowGridLines = true;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            MainWindow mwnd = App.Current.MainWindow as MainWindow;
            // Returns without changes when the main window is not a `MainWindow`.
            if (mwnd == null) return;
            SetOpacity(0);
            Grid gridElem = sender as Grid;
            gridElem.ShowGridLines = false;
            // Restores the background from the static `PlayerPanel.bkbrush` in place of the
            // transparent brush set on enter.
            mwnd.stackPanel2.Background = PlayerPanel.bkbrush;
        }
        private void image4_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The network fetch and parsing run off the UI thread; every control change waits for
            // the `Dispatcher.Invoke` at the end.
            ThreadPool.QueueUserWorkItem((object state) =>
                {
                    string content = new ConnectionBase(false).Get("http://douban.fm/");
                    // A null or empty response counts as logged out.
                    if (string.IsNullOrEmpty(content))
                    {
                        LoginPanel.HasLoginOn = false;
                    }
                    else
                    {
                        // Captures from the login `div` up to its first `</ul>`; the lazy match
                        // and Singleline let the block span lines.
                        MatchCollection datas = Regex.Matches(content, "<div class=\"login\">(\\s.*?)?</ul>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        if (datas.Count == 0)
                        {
                            LoginPanel.HasLoginOn = false;
                        }
                        else
                        {
                            string actString = datas[0].Groups[0].Value;
                            // Both values are empty when their pattern fails; if both fail,
                            // neither equals a placeholder, so the logged-in branch runs with an
                            // empty name.
                            string urlString = Regex.Match(actString, @"<a href=\""([^\""]+)\"" id=\""fm-user\"">", RegexOptions.IgnoreCase).Groups[1].Value;
                            string usrString = Regex.Match(actString, @"id=\""fm-user\"">([^\""]+)<i></i></a>", RegexOptions.IgnoreCase).Groups[1].Value;
                            // Literal template placeholders in place of the URL or name count as
                            // logged out.
                            if (urlString == "{{= user.url }}" || usrString == "{{= user.name }}")
                            {
                                LoginPanel.HasLoginOn = false;
                            }
                            else
                            {
                                LoginPanel.HasLoginOn = true;
                                // A count whose pattern does not match is shown as 0.
                                string playedString = Regex.Match(actString, @"<a href=""/mine\?type=played"" target=""_blank"">累积收听<i>(\d+)</i>首</a>", 
                                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
                                string likedString = Regex.Match(actString, @"<a href=""/mine\?type=liked"" target=""_blank"">加红心<i>(\d+)</i>首</a>",
                                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
                                string bannedString = Regex.Match(actString, @"<a href=""/mine\?type=banned"" target=""_blank""><i>(\d+)</i>首不再播放</a>",
                                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
                                // These statics are what the UI step below reads to fill the
                                // `LogoutPanel` labels.
                                LoginPanel.LoginName = usrString; int.TryParse(playedString, out LoginPanel.LoginPlayed);
                                int.TryParse(likedString, out LoginPanel.LoginLiked); int.TryParse(bannedString, out LoginPanel.LoginBanned);
                            }
                        }
                    }
                    // `Invoke` runs the panel swap on the UI thread and blocks the worker thread
                    // until it finishes.
                    Dispatcher.Invoke((Action)(() => {
                        if (LoginPanel.HasLoginOn == false)
                        {
                            MainWindow mwnd = App.Current.MainWindow as MainWindow;
                            mwnd.stackPanel1.Children.Clear();
                            LoginPanel nextPanel = new LoginPanel();
                            mwnd.stackPanel1.Children.Add(nextPanel);
                        }
                        else
                        {
                            MainWindow mwnd = App.Current.MainWindow as MainWindow;
                            mwnd.stackPanel1.Children.Clear();
                            LogoutPanel nextPanel = new LogoutPanel();
                            mwnd.stackPanel1.Children.Add(nextPanel);
                            // Labels are filled after the panel is added; a count that failed to
                            // parse shows as 0, for example "加红心0首".
                            nextPanel.label1.Content = LoginPanel.LoginName;
                            nextPanel.label2.Content = "累计收听" + LoginPanel.LoginPlayed.ToString() + "首";
                            nextPanel.label3.Content = "加红心" + LoginPanel.LoginLiked.ToString() + "首";
                            nextPanel.label4.Content = "不再收听" + LoginPanel.LoginBanned.ToString() + "首";
                        }
                    }));
                });
        }
        /// <summary>
        /// Like the other click handlers, it builds a new panel on every click and replaces all of
        /// `stackPanel1`'s children with it.
        /// </summary>
        public void image8_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow mwnd = App.Current.MainWindow as MainWindow;
            AboutPanel nextPanel = new AboutPanel();
            mwnd.stackPanel1.Children.Clear();
            mwnd.stackPanel1.Children.Add(nextPanel);
        }

        public void image5_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow mwnd = App.Current.MainWindow as MainWindow;
            SettingPanel nextPanel = new SettingPanel();
            mwnd.stackPanel1.Children.Clear();
            mwnd.stackPanel1.Children.Add(nextPanel);
        }

        private void image1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow mwnd = App.Current.MainWindow as MainWindow;
            ChannelPanel nextPanel = new ChannelPanel();
            mwnd.stackPanel1.Children.Clear();
            mwnd.stackPanel1.Children.Add(nextPanel);
        }

        private void image6_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow mwnd = App.Current.MainWindow as MainWindow;
            HelpPanel nextPanel = new HelpPanel();
            mwnd.stackPanel1.Children.Clear();
            mwnd.stackPanel1.Children.Add(nextPanel);
        }

        private void image3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow mwnd = App.Current.MainWindow as MainWindow;
            GenePanel nextPanel = new GenePanel();
            mwnd.stackPanel1.Children.Clear();
            mwnd.stackPanel1.Children.Add(nextPanel);
        }

        private void image2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow mwnd = App.Current.MainWindow as MainWindow;
            SearchPanel nextPanel = new SearchPanel();
            mwnd.stackPanel1.Children.Clear();
            mwnd.stackPanel1.Children.Add(nextPanel);
        }

        /// <summary>
        /// The same swap pattern as the other icons, using `UpdatePanel`.
        /// </summary>
        public void image7_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow mwnd = App.Current.MainWindow as MainWindow;
            UpdatePanel nextPanel = new UpdatePanel();
            mwnd.stackPanel1.Children.Clear();
            mwnd.stackPanel1.Children.Add(nextPanel);
        }
    }
}
