/*
 * Drives the main playback panel. On construction it checks the login state by fetching the home
 * page, restores the last channel and background from settings, and asks GetSongList for a song.
 * Each NextCompleted callback fills in the labels, cover, like state and window title, then starts
 * mediaElement1. A one-second DispatcherTimer tracks the play position and requests the next song
 * once playback passes the duration. Skip, like, ban and follow buttons also call into getsong.
 * State shared across panels lives in static fields (picno, volume, bkbrush) and in
 * GetSongList.currentchannel and currentsong. Control changes are mirrored to the main window's
 * taskbar thumbnail buttons and, in mini mode (one child in mwnd.stackPanel1 and width under 400),
 * to the matching MiniPanel controls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Net;
using System.Threading;
using System.Diagnostics;
using System.Security.Principal;
using System.Windows.Threading;
using System.Text.RegularExpressions;

namespace AlleTo
{
    /// <summary>
    /// 播放面板，即软件最主要的界面，用于展示歌曲和播放歌曲
    /// </summary>
    public partial class PlayerPanel : UserControl
    {
        /// <summary>
        /// 类似封装的属性，用于输出此类中是否已经登陆，并使得其他类能够得知，此方法实质与Main窗口中的方法一致
        /// </summary>
        public static void HasLogined()
        {
            // Sets LoginPanel.HasLoginOn from the home page HTML. The regex captures the digits of
            // uid in the page's globalConfig script, so uid : '123' gives "123" and true, while
            // uid : '' or a page without the pattern gives an empty group and false. An empty
            // response also counts as logged out. The request runs synchronously, so the caller
            // waits for it.
            ConnectionBase con = new ConnectionBase(false);
            string buf = con.Get(@"http://douban.fm/");
            if (!String.IsNullOrEmpty(buf))
            {
                Match match_cookie = Regex.Match(buf, @"var\s*globalConfig\s*=\s*{\s*uid\s*:\s*'(\d*)'", RegexOptions.IgnoreCase);
                String uid = match_cookie.Groups[1].Value;
                if (String.IsNullOrEmpty(uid)) LoginPanel.HasLoginOn = false;
                else LoginPanel.HasLoginOn = true;
            }
            else
            {
                LoginPanel.HasLoginOn = false;
            }
        }

        /// <summary>
        /// Resting opacity of the hover images while the pointer is over the panel; hovering one
        /// image lifts it to 1, and leaving drops it back to this value.
        /// </summary>
        private float sopacity = 0.6f;

        /// <summary>
        /// Index order is relied on elsewhere: 0–6 are image1–image7 (blurred on hover), 3–11 are
        /// image4–image12 (toggled by Ele_PreLoad and Ele_Loaded), and 12–14 are image14–image16,
        /// since image13 is not in the array.
        /// </summary>
        private Image[] ImageCell;//所有带效果的图片控件

        //GetSong类实例和主窗口实例
        public GetSongList getsong = new GetSongList();

        /// <summary>
        /// Cast during field initialization, so this panel must be constructed after
        /// Application.Current.MainWindow holds a MainWindow.
        /// </summary>
        private MainWindow mwnd = (MainWindow)Application.Current.MainWindow;

        private DispatcherTimer tm = new DispatcherTimer();//定义计时器控件用来查询歌曲播放时间

        private DispatcherTimer labeltm = new DispatcherTimer();//定义计时器控件用来在一段时间后隐藏label6

        /// <summary>
        /// Background index kept in 0–5 by (picno + 1) % 6 on skip, media end, unlike and ban, so 5
        /// becomes 0; it selects backgroundN.jpg when auto-change is on.
        /// </summary>
        public static int picno = 0;//定义json中保存的当前页面编号

        /// <summary>
        /// Assigned in NextCompleted to the cover-art brush placed on mwnd.stackPanel2.
        /// </summary>
        public static Brush bkbrush;//保存主界面背景刷，用于在播放下一首之前进行恢复

        /// <summary>
        /// Last unmuted level in slider units, which slider1_ValueChanged divides by 10;
        /// image9_MouseLeftButtonDown writes it back on unmute.
        /// </summary>
        public static double volume = 5;//表示最后一次调节的音量

        /// <summary>
        /// 定义初始化方法，用于完成初始化工作，具体如下
        /// 1、将所有带方法的图片控件放入array中，主要是用于方便进行隐藏和设置透明度等操作
        /// 2、调用方法判断是否已经登陆
        /// 3、获取播放下一首歌曲的类的实例，并触发事件
        /// 4、判断窗口背景是否需要自动更换，并进行背景的更新
        /// </summary>        
        public PlayerPanel()
        {
            InitializeComponent();
            this.ImageCell = new Image[15] { image1, image2, image3, image4, image5, image6, image7, image8, image9, image10, image11, image12, image14, image15, image16 };
            // Controls start fully transparent until Grid_MouseEnter shows them.
            this.SetOpacity(0.0f);
            // Must run before the channel choice below, which reads LoginPanel.HasLoginOn.
            HasLogined();

            // Scales the stored default by 10 into slider units, so 0.5 becomes 5. Setting Value
            // raises slider1_ValueChanged, which applies it to mediaElement1 as Volume 0.5.
            slider1.Value = Properties.Settings.Default.DefaultVolume * 10;
            if (Properties.Settings.Default.RememberChannel)
            {
                // A remembered category-2 channel is restored only when logged in. Otherwise, and
                // whenever channels aren't remembered, playback starts on Channel(0, 1, ...).
                // lastchannel is cleared on every path.
                if (Properties.Settings.Default.CloseCate == 2 && !LoginPanel.HasLoginOn)
                {
                    GetSongList.currentchannel = new Channel(0, 1, "华语");
                    GetSongList.lastchannel = null;
                }
                else
                {
                    GetSongList.currentchannel = new Channel(Properties.Settings.Default.CloseCate, Properties.Settings.Default.CloseNo, Properties.Settings.Default.CloseName);
                    GetSongList.lastchannel = null;
                }
            }
            else
            {
                GetSongList.currentchannel = new Channel(0, 1, "华语");
                GetSongList.lastchannel = null;
            }

            // With Aero on, the window background turns transparent and no image is loaded.
            // Otherwise the saved BKGroundNo picks backgroundN.jpg, or background0.jpg when
            // auto-change is off.
            if (Properties.Settings.Default.OpenAero) mwnd.Background = new SolidColorBrush(Colors.Transparent);
            else
            {
                if (Properties.Settings.Default.AutoChangeBKGround)
                {
                    picno = Properties.Settings.Default.BKGroundNo;
                    mwnd.bkimage.ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/AlleTo;component/Images/background" + picno.ToString() + ".jpg", UriKind.Absolute));
                }
                else
                {
                    mwnd.bkimage.ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/AlleTo;component/Images/background0.jpg", UriKind.Absolute));
                }
            }
            // The pool thread hands the event wiring and the first Next(true) back to the UI
            // dispatcher, so both handlers are attached before the first load begins. The update
            // check then runs on the pool thread and, if it returns true, shows a tray balloon for
            // 3000 ms.
            ThreadPool.QueueUserWorkItem(delegate
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    getsong.NextCompleted += NextCompleted;
                    getsong.FailLoaded += FailLoaded;
                    getsong.Next(true);
                }));
                if (UpdatePanel.CheckUpdate())
                {
                    MainWindow.notifyIcon.ShowBalloonTip(3000, "更新提示", "软件有更新，请点击菜单中的更新按钮或快捷工具栏进行更新！", System.Windows.Forms.ToolTipIcon.Info);
                }
            });
        }

        /// <summary>
        /// 界面加载完成之后要做的加载，是否屏蔽音乐等
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) //界面加载完成之后要做的加载
        {
            // Hover handlers are attached on Loaded, after ImageCell was filled in the
            // constructor.
            foreach (Image elem in ImageCell)
            {
                elem.MouseEnter += Elem_MouseEnter;
                elem.MouseLeave += Elem_MouseLeave;
            }
            // The like button is usable only when logged in; when logged out its tooltip carries
            // the login prompt, which NextCompleted leaves in place.
            if (LoginPanel.HasLoginOn)
            {
                image6.IsEnabled = true;
            }
            else
            {
                image6.IsEnabled = false;
                image6.ToolTip = "请先登录！";
            }
            // The ban button is usable only on category-2 channels. This check runs on Loaded, and
            // the result is copied to the taskbar thumbnail and, in mini mode, to
            // MiniPanel.image5.
            if (GetSongList.currentchannel.cate != 2)
            {
                image7.IsEnabled = false;
                image7.ToolTip = "仅私人频道可用！";
            }
            else
            {
                image7.IsEnabled = true;
                image7.ToolTip = "不再播放";
            }
            mwnd.UnlikeThumbNail.IsEnabled = image7.IsEnabled;
            mwnd.UnlikeThumbNail.Description = image7.ToolTip.ToString();
            // Mini mode is recognized by mwnd.stackPanel1 holding a single child and the window
            // being narrower than 400; image2_MouseLeftButtonDown sets width 200.
            if (mwnd.stackPanel1.Children.Count == 1 && mwnd.Width < 400)
            {
                MiniPanel mp = (MiniPanel)mwnd.stackPanel1.Children[0];
                mp.image5.IsEnabled = image7.IsEnabled;
                mp.image5.ToolTip = image7.ToolTip;
            }
        }

        /// <summary>
        /// 在一下首歌曲准备完成的过程中会触发此方法，用于进行页面基本信息的更新
        /// </summary>
        /// <param name="sender">没有使用，留作接口使用</param>
        /// <param name="currentsong">传入参数为新歌曲的信息，用于更新</param>
        private void NextCompleted(object sender, Song currentsong)
        {
            // Can be raised off the UI thread, so all control updates go through the dispatcher.
            // Clearing label6 brings the song info back after a load-failure message. The three
            // follow searches run before it, so the window doesn't wait for them.
            bool canfollowmusician = SearchPanel.CanFollowMusician(currentsong.artist);
            bool canfollowalbum = SearchPanel.CanFollowAlbum(currentsong.albumtitle);
            bool canfollowmv = SearchPanel.CanFollowMV(currentsong.title, currentsong.artist);
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                label6.Opacity = 0;
                label1.Content = currentsong.artist;
                label2.Content = "<" + currentsong.albumtitle + "> " + currentsong.public_time;
                label3.Content = currentsong.title;
                // Each follow button is shown only when its search succeeded. A StackPanel holds
                // either the label alone (1 child) or the label plus its button (2), and the
                // counts prevent adding a button twice or removing one that isn't there.
                if (!canfollowmusician) { if (this.stackPanel1.Children.Count == 2) this.stackPanel1.Children.Remove(this.image14); }
                else if (this.stackPanel1.Children.Count == 1) this.stackPanel1.Children.Add(this.image14);
                if (!canfollowalbum) { if (this.stackPanel2.Children.Count == 2) this.stackPanel2.Children.Remove(this.image15); }
                else if (this.stackPanel2.Children.Count == 1) this.stackPanel2.Children.Add(this.image15);
                if (!canfollowmv) { if (this.stackPanel3.Children.Count == 2) this.stackPanel3.Children.Remove(this.image16); }
                else if (this.stackPanel3.Children.Count == 1) this.stackPanel3.Children.Add(this.image16);

                // Title is channel name + "MHz--" + artist + "--" + title, cut to 63 characters
                // because NotifyIcon.Text rejects text of 64 or more.
                mwnd.Title = GetSongList.currentchannel.channelName + "MHz--" + currentsong.artist + "--" + currentsong.title;
                if (mwnd.Title.Length >= 64)
                    mwnd.Title = mwnd.Title.Substring(0, 63);
                MainWindow.notifyIcon.Text = mwnd.Title;
                // A like value of "1" selects the liked icon. image6.Tag records the state that
                // image6_MouseLeftButtonDown and the mini-mode switch read back.
                if (currentsong.like == "1")
                {
                    image6.Source = new BitmapImage(new Uri(@"/AlleTo;component/Images/like.png", UriKind.Relative));
                    image6.Tag = "like.png";
                    if (image6.IsEnabled) image6.ToolTip = "取消喜欢";
                    mwnd.LikeThumbNail.Description = image6.ToolTip.ToString();
                    mwnd.LikeThumbNail.ImageSource = (ImageSource)mwnd.Resources["LikeThumbNailImage"];
                }
                else
                {
                    image6.Source = new BitmapImage(new Uri(@"/AlleTo;component/Images/favourite.png", UriKind.Relative));
                    image6.Tag = "favourite.png";
                    if (image6.IsEnabled) image6.ToolTip = "喜欢";
                    mwnd.LikeThumbNail.Description = image6.ToolTip.ToString();
                    mwnd.LikeThumbNail.ImageSource = (ImageSource)mwnd.Resources["FavThumbNailImage"];
                }

                // Swaps "mpic" for "lpic" in the cover URL and uses the result both as the
                // stackPanel2 background and, in mini mode, as the MiniPanel cover.
                mwnd.stackPanel2.Background = new ImageBrush(new BitmapImage(new Uri(currentsong.picture.Replace("mpic", "lpic"), UriKind.Absolute)));
                bkbrush = mwnd.stackPanel2.Background;
                if (mwnd.stackPanel1.Children.Count == 1 && mwnd.Width < 400)
                {
                    MiniPanel mp = (MiniPanel)mwnd.stackPanel1.Children[0];
                    mp.image1.Source = new BitmapImage(new Uri(currentsong.picture.Replace("mpic", "lpic"), UriKind.Absolute));
                    mp.image4.Source = image6.Source;
                    mp.image4.ToolTip = image6.ToolTip;
                    mp.label1.Content = mwnd.Title;
                }
                
                // Source is set before Play. mediaElement1_MediaOpened fires once the stream opens
                // and starts the position timer.
                mediaElement1.Source = new Uri(currentsong.url, UriKind.Absolute);
                mediaElement1.Play();
            }));
        }

        /// <summary>
        /// 当获取歌曲列表发生失败的时候，触发此事件，提醒用户，此事常会在长时间后台之后发生
        /// </summary>
        private void FailLoaded()
        {
            // Shows the failure text over the song info by raising label6 to full opacity; labeltm
            // hides it again after 5 seconds.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                label6.Opacity = 1;
                label6.Content = "加载失败，请检查网络或者点击频道重试！";
                // Removing the handler before adding it keeps a single Tick subscription, however
                // many failures arrive.
                labeltm.Tick -= labeltm_Tick;
                labeltm.Tick += new EventHandler(labeltm_Tick);
                labeltm.Interval = TimeSpan.FromSeconds(5);
                labeltm.Start();
            }));
        }

        /// <summary>
        /// 此计数器的作用是，将label6的Opacity设置为0，使得歌曲信息重新显示出来
        /// </summary>
        private void labeltm_Tick(object sender, EventArgs e)
        {
            // Stopping here makes labeltm fire once per failure.
            label6.Opacity = 0;
            labeltm.Stop();
        }

        /// <summary>
        /// 此方法和Ele_Loaded方法相反，目的是在歌曲还没有加载完成之前把播放控制按钮都设置为不可用，以免因为加载时间过长
        /// </summary>
        private void Ele_PreLoad()
        {
            // Indices 3–11 are image4–image12 in ImageCell: the play, next, like, ban, volume and
            // share buttons, among others.
            for (int i = 3; i <= 11; i++) //图片控件编号是3到11的都是播放控制按钮，当播放还没有加载之前全部设置为不可操作
            {
                this.ImageCell[i].IsEnabled = false;
            }
            this.slider1.IsEnabled = false;
        }

        /// <summary>
        /// 设置播放控制按钮可用，多用于进入播放界面后设置所有按钮可用
        /// </summary>
        private void Ele_Loaded()
        {
            // Same range as Ele_PreLoad, re-enabled together with the volume slider.
            for (int i = 3; i <= 11; i++)
            {
                this.ImageCell[i].IsEnabled = true;
            }
            this.slider1.IsEnabled = true;
        }


        #region 窗体界面上的事件
        /// <summary>
        /// 鼠标进入图片触发事件
        /// </summary>
        private void Elem_MouseEnter(object sender, MouseEventArgs e)
        {
            Image temp = sender as Image;
            // Every hovered image goes to full opacity. Only indices 0–6 (image1–image7) also get
            // a blur with radius 3.
            temp.Opacity = 1;
            for (int i = 0; i <= 6; i++) //编号为0到6的图片控件在鼠标进入时添加模糊效果
            {
                if (ImageCell[i] == temp)
                {
                    BlurEffect be = new BlurEffect();
                    be.Radius = 3;
                    temp.Effect = be;
                }
            }
        }

        /// <summary>
        /// 鼠标离开图片触发事件
        /// </summary>
        private void Elem_MouseLeave(object sender, MouseEventArgs e)
        {
            Image temp = sender as Image;
            // image8 returns to full opacity instead of sopacity. The blur is cleared for all
            // images.
            if (temp != this.image8) temp.Opacity = sopacity;
            else temp.Opacity = 1;
            temp.Effect = null;
        }

        /// <summary>
        /// 设置所有带效果的图片的透明度
        /// </summary>
        /// <param name="opacity">用于传入控件透明度</param>
        public void SetOpacity(float opacity)
        {
            // The volume slider fades together with the images.
            foreach (Image elem in ImageCell)
                elem.Opacity = opacity;
            this.slider1.Opacity = opacity;
        }

        /// <summary>
        /// 鼠标进入网格位置事件
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            this.SetOpacity(sopacity);
        }

        /// <summary>
        /// 鼠标离开网格位置事件，鼠标离开网格位置后所有带效果的图片都会消失
        /// </summary>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            Point mousepos;
            mousepos = e.GetPosition(this);
            // Leaving with X below 0 and Y below 0.1 relative to this panel (left of it and at or
            // above its top edge) keeps the controls visible; any other exit hides them.
            if (mousepos.X < 0.0 && mousepos.Y < 0.1)
                return;
            this.SetOpacity(0.0f);
        }
        #endregion

        #region 上方的按钮事件
        ///关闭按钮点击事件，关闭时保存一些设置，如当前频道，窗口，等。。
        public void image3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lock (this)
            {
                // Saves the current channel so the constructor can restore it when RememberChannel
                // is on.
                Properties.Settings.Default.CloseCate = GetSongList.currentchannel.cate;
                Properties.Settings.Default.CloseNo = GetSongList.currentchannel.channelNo;
                Properties.Settings.Default.CloseName = GetSongList.currentchannel.channelName;
                Properties.Settings.Default.Save();
                // Without auto-login, the shared container is replaced by an empty CookieContainer
                // and saved, so no session is stored for the next start. Its limits are 1000
                // cookies in total, 1000 per domain and 100000 bytes per cookie.
                if (!LoginPanel.AutoLogin)
                {
                    //退出时判断是否选择了记住密码，若没有选择记住密码则清空cookie
                    ConnectionBase.cc = new CookieContainer(1000, 1000, 100000);
                    ConnectionBase.SaveCookies();
                }
            }
            // Disposing the tray icon before Shutdown removes it from the notification area.
            MainWindow.notifyIcon.Dispose();
            Application.Current.Shutdown();
        }

        private void image1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)//最小化窗口
        {
            mwnd.WindowState = System.Windows.WindowState.Minimized;
        }

        ///切换到mini播放模式
        private void image2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pins a topmost 200×220 window 10 px from the top of the work area, with its left
            // edge at the work-area width minus 210.
            mwnd.Topmost = true;
            mwnd.Left = SystemParameters.WorkArea.Width - 210;
            mwnd.Top = 10;
            if (Properties.Settings.Default.MiniShowInTask)
            {
                mwnd.ShowInTaskbar = true;
                // With a taskbar entry, the thumbnail preview is clipped by these margins.
                mwnd.taskbar1.ThumbnailClipMargin = new Thickness(0, 0, 40, 75);
            }
            else
            {
                mwnd.ShowInTaskbar = false;
            }

            // The window content is replaced by a fresh MiniPanel.
            mwnd.stackPanel1.Children.Clear();
            mwnd.Height = 220;
            mwnd.Width = 200;
            MiniPanel mp = new MiniPanel();
            mwnd.stackPanel1.Children.Add(mp);
            // The deferred dispatch copies this panel's current state onto the MiniPanel and wires
            // its buttons to this panel's handlers. image2 maps to play/pause, image3 to next,
            // image4 to like, image5 to ban and image7 to close.
            ThreadPool.QueueUserWorkItem(delegate
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // currentsong is null before the first song loads. Here the cover uses the
                        // picture URL without the lpic swap that NextCompleted applies.
                        if (GetSongList.currentsong != null) mp.image1.Source = new BitmapImage(new Uri(GetSongList.currentsong.picture, UriKind.Absolute));
                        mp.image2.Source = this.image4.Source;
                        mp.image2.ToolTip = this.image4.ToolTip;
                        mp.image4.ToolTip = this.image6.ToolTip;
                        mp.label1.Content = mwnd.Title;
                        // Only the liked icon is copied; otherwise MiniPanel.image4 keeps the
                        // image it already has.
                        if (this.image6.Tag.ToString() == "like.png")
                        {
                            mp.image4.Source = new BitmapImage(new Uri(@"/AlleTo;component/Images/like.png", UriKind.Relative));
                        }
                        mp.image5.IsEnabled = this.image7.IsEnabled;

                        mp.image2.MouseLeftButtonDown += new MouseButtonEventHandler(image4_MouseLeftButtonDown);
                        mp.image3.MouseLeftButtonDown += new MouseButtonEventHandler(image5_MouseLeftButtonDown);
                        mp.image4.MouseLeftButtonDown += new MouseButtonEventHandler(image6_MouseLeftButtonDown);
                        mp.image5.MouseLeftButtonDown += new MouseButtonEventHandler(image7_MouseLeftButtonDown);
                        mp.image7.MouseLeftButtonDown += new MouseButtonEventHandler(image3_MouseLeftButtonDown);
                    }));
            });
        }

        #endregion
        #region 播放和音量事件控制
        private void mediaElement1_MediaOpened(object sender, RoutedEventArgs e)
        {
            // Runs for every opened song, resetting the play tooltip and, with auto-change on,
            // loading the background picked by picno.
            image4.ToolTip = "暂停";
            if (Properties.Settings.Default.AutoChangeBKGround)
            {
                mwnd.bkimage.ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/AlleTo;component/Images/background" + picno.ToString() + ".jpg", UriKind.Absolute));
            }
            // Detaching before attaching keeps one Tick handler, even though MediaOpened repeats
            // for each song.
            tm.Tick -= tm_Tick;
            tm.Tick += new EventHandler(tm_Tick);
            tm.Interval = TimeSpan.FromSeconds(1);
            tm.Start();
        }

        /// <summary>
        /// 当打开的内容是媒体窗口时发生事件，时间控制器在触发Start方法之后，每隔1秒触发一次此事件
        /// </summary>
        private void tm_Tick(object sender, EventArgs e)
        {
            // NaturalDuration has no TimeSpan until the media reports its length, so a zero
            // placeholder is shown meanwhile.
            if (!mediaElement1.NaturalDuration.HasTimeSpan)
            {
                label4.Content = "0:0/0:0";
                return;
            }
            TimeSpan ts2 = mediaElement1.NaturalDuration.TimeSpan;
            // Minutes and Seconds are joined without padding, so 1:07 played of 3:05 shows
            // "1:7/3:5"; hours are dropped.
            string totalTime = ts2.Minutes.ToString() + ":" + ts2.Seconds.ToString();
            TimeSpan ts1 = mediaElement1.Position;
            label4.Content = ts1.Minutes.ToString() + ":" + ts1.Seconds.ToString() + "/" + totalTime;

            // Compare returns -1 when the total ts2 is shorter than the position ts1, which ends
            // this song: the timer stops and Next(false) loads another.
            if (TimeSpan.Compare(ts2, ts1) == -1) //播放位置超过总时长时播放下一首
            {
                label4.Content = "加载中...";
                progressBar1.Value = 0;
                tm.Stop();
                //播放下一首
                getsong.Next(false);
            }
            else
            {
                //进度条时间进度控制
                progressBar1.Value = mediaElement1.Position.TotalSeconds / mediaElement1.NaturalDuration.TimeSpan.TotalSeconds * 100;
                // progressBar1 runs 0–100, so 90 s into a 240 s song gives 37.5. The taskbar
                // progress expects 0–1 and gets 0.375.
                MainWindow mw = (MainWindow)Application.Current.MainWindow;
                mw.taskbar1.ProgressValue = progressBar1.Value / 100;
                //用于更新mini面板上的进度条
                lock (this)
                {
                    // In mini mode the MiniPanel's time label copies label4 each second.
                    if (mw.stackPanel1.Children.Count == 1 && mw.Width < 400)
                    {
                        MiniPanel mp = (MiniPanel)mw.stackPanel1.Children[0];
                        mp.label2.Content = label4.Content;
                    }
                }
            }
        }

        /// <summary>
        /// 当歌曲正常播放完成之后触发此事件,此种情况在正常播放中大概率不会发生，常在缓冲不能，播放速度过慢的情况下发生
        /// </summary>
        private void mediaElement1_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Same reset as the overrun path in tm_Tick, except this path also advances picno.
            label4.Content = "加载中...";
            progressBar1.Value = 0;
            picno = (picno + 1) % 6;
            tm.Stop();
            //播放下一首
            getsong.Next(false);
        }

        /// <summary>
        /// 播放按钮触发事件，供外部调用，在播放和暂停状态之间切换
        /// </summary>
        /// <param name="sender">传入参数没有使用，留作接口</param>
        /// <param name="e">传入参数没有使用，留作接口</param>
        public void image4_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // Tag names the icon shown: "pause.png" means playing, so a click pauses, and
            // "play.png" means paused, so a click resumes. Any other Tag changes nothing but the
            // mini sync.
            if ((string)image4.Tag == "pause.png") //进入暂停状态
            {
                image4.Tag = "play.png";
                image4.Source = new BitmapImage(new Uri(@"/AlleTo;component/Images/play.png", UriKind.Relative));
                image4.ToolTip = "播放";
                mwnd.PlayThumbNail.Description = "播放";
                mwnd.PlayThumbNail.ImageSource = (ImageSource)mwnd.Resources["PlayThumbNailImage"];
                mediaElement1.Pause();
            }
            else if ((string)image4.Tag == "play.png")//进入播放状态
            {
                image4.Tag = "pause.png";
                image4.Source = new BitmapImage(new Uri(@"/AlleTo;component/Images/pause.png", UriKind.Relative));
                image4.ToolTip = "暂停";
                mwnd.PlayThumbNail.Description = "暂停";
                mwnd.PlayThumbNail.ImageSource = (ImageSource)mwnd.Resources["PauseThumbNailImage"];
                mediaElement1.Play();
            }
            // Mirrors the new play or pause icon and tooltip to the MiniPanel.
            if (mwnd.stackPanel1.Children.Count == 1 && mwnd.Width < 400)
            {
                MiniPanel mp = (MiniPanel)mwnd.stackPanel1.Children[0];
                mp.image2.Source = image4.Source;
                mp.image2.ToolTip = image4.ToolTip;
            }
        }
        /// <summary>
        /// 下一首按钮触发事件，停止当前计时并直接加载播放下一首歌曲
        /// </summary>
        /// <param name="sender">传入参数没有使用，留作接口</param>
        /// <param name="e">传入参数没有使用，留作接口</param>
        public void image5_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The label reset, picno advance and resume are dispatched to the UI thread. tm.Stop
            // and Next(true) run on the pool thread.
            ThreadPool.QueueUserWorkItem(delegate
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    label4.Content = "加载中...";
                    picno = (picno + 1) % 6;
                    progressBar1.Value = 0;
                    // When paused, calling the play handler flips it to playing, so the next song
                    // is not left paused.
                    if ((string)image4.Tag == "play.png") image4_MouseLeftButtonDown(sender, e);//正在加载歌曲的时候保证播放
                }));
                tm.Stop();
                getsong.Next(true);
            });
            if (mwnd.stackPanel1.Children.Count == 1 && mwnd.Width < 400)
            {
                MiniPanel mp = (MiniPanel)mwnd.stackPanel1.Children[0];
                mp.label2.Content = label4.Content;
            }
        }

        /// <summary>
        /// 音量控制滑块值更改时触发事件
        /// </summary>
        private void slider1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Guards change events raised before mediaElement1 exists, as during
            // InitializeComponent.
            if (mediaElement1 == null) return;
            mediaElement1.Volume = slider1.Value / 10.0;
            // Icon thresholds in slider units: below 0.01 is muted, below 3 is low, below 6.5 is
            // medium, else high. A value of 5 gives volume2.png and Volume 0.5.
            if (slider1.Value < 0.01) mediaElement1.Tag = "volume0.png";
            else if (slider1.Value < 3) mediaElement1.Tag = "volume1.png";
            else if (slider1.Value < 6.5) mediaElement1.Tag = "volume2.png";
            else mediaElement1.Tag = "volume3.png";
            image9.Source = new BitmapImage(new Uri(@"/AlleTo;component/Images/" + mediaElement1.Tag, UriKind.Relative));
        }

        /// <summary>
        /// 点击音量控制按钮时触发事件，在静音和上次音量之间切换
        /// </summary>
        /// <param name="sender">传入参数没有使用，留作接口</param>
        /// <param name="e">传入参数没有使用，留作接口</param>
        private void image9_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A 0.01 threshold is used instead of equality with zero. volume keeps the last
            // non-muted level (5 at start) to restore on unmute.
            if (slider1.Value > 0.01)//此处应该注意数据类型double和float在比较是否等于比较时产生的误差
            {
                volume = slider1.Value;
                slider1.Value = 0.0;
            }
            else
            {
                slider1.Value = volume;
            }
        }
        #endregion
        #region 另外的按钮
        /// <summary>
        /// “我喜欢”按钮和“不喜欢”按钮控制
        /// </summary>
        public void image6_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The icon and thumbnail switch immediately; Like runs afterwards on a pool thread, so
            // the UI doesn't wait for the request.
            if (image6.Tag.ToString() == "favourite.png")
            {
                image6.Source = new BitmapImage(new Uri(@"/AlleTo;component/Images/like.png", UriKind.Relative));
                image6.Tag = "like.png";
                mwnd.LikeThumbNail.ImageSource = (ImageSource)mwnd.Resources["LikeThumbNailImage"];
                ThreadPool.QueueUserWorkItem(delegate
                {
                    getsong.Like(true);
                });
            }
            else if (image6.Tag.ToString() == "like.png")
            {
                image6.Source = new BitmapImage(new Uri(@"/AlleTo;component/Images/favourite.png", UriKind.Relative));
                image6.Tag = "favourite.png";
                mwnd.LikeThumbNail.ImageSource = (ImageSource)mwnd.Resources["FavThumbNailImage"];
                // Unliking also advances picno, as skipping does.
                picno = (picno + 1) % 6;
                ThreadPool.QueueUserWorkItem(delegate
                {
                    getsong.Like(false);
                });
            }
            // Liking or unliking resumes playback when paused.
            if ((string)image4.Tag == "play.png") image4_MouseLeftButtonDown(sender, e);
            // Copies the new like icon and tooltip onto MiniPanel.image4.
            if (mwnd.stackPanel1.Children.Count == 1 && mwnd.Width < 400)
            {
                MiniPanel mp = (MiniPanel)mwnd.stackPanel1.Children[0];
                mp.image4.Source = image6.Source;
                mp.image4.ToolTip = image6.ToolTip;
            }
        }

        /// <summary>
        /// 鼠标进入“我喜欢”按钮触发事件，悬浮窗显示的信息跟随喜欢按钮状态改变而改变
        /// </summary>
        private void image6_MouseEnter(object sender, MouseEventArgs e)
        {
            // The tooltip follows the current state: enabled and liked, enabled and not liked, or
            // disabled (login prompt). It is mirrored to the thumbnail button and MiniPanel.
            if (image6.IsEnabled && image6.Tag.ToString() == "like.png") image6.ToolTip = "取消喜欢";
            else if (image6.IsEnabled && image6.Tag.ToString() == "favourite.png") image6.ToolTip = "喜欢";
            else if (!image6.IsEnabled) image6.ToolTip = "请先登录！";
            mwnd.LikeThumbNail.Description = image6.ToolTip.ToString();

            if (mwnd.stackPanel1.Children.Count == 1 && mwnd.Width < 400)
            {
                MiniPanel mp = (MiniPanel)mwnd.stackPanel1.Children[0];
                mp.image4.ToolTip = image6.ToolTip;
            }
        }

        /// <summary>
        /// 不再播放（Unlike）事件控制
        /// </summary>
        public void image7_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Both the picno advance and Ban run on a pool thread.
            ThreadPool.QueueUserWorkItem(delegate
            {
                picno = (picno + 1) % 6;
                getsong.Ban();
            });
            if ((string)image4.Tag == "play.png") image4_MouseLeftButtonDown(sender, e);//处于暂停状态时恢复播放
        }
        #region 微博评论分享事件控制
        /// <summary>
        /// 对于音乐的分享，通用部分，该方法将返回分享页面的url
        /// </summary>
        /// <param name="sharecate">分享网站的种类。不同的网站编号不一样</param>
        /// <returns></returns>
        private string ShareSongInfo(int sharecate)
        {
            // Returns "" when no song is current or sharecate is not 0–2, and each caller then
            // does nothing.
            string url = "";
            if (GetSongList.currentsong != null)
            {
                Song csong = GetSongList.currentsong;
                // Built as start=<sid>g<ssid>g<channelNo>&cid=<channelNo>, so sid 12, ssid ab on
                // channel 3 gives start=12gabg3&cid=3. Channel 0 also appends GenePanel.context.
                string piurl = @"http://douban.fm/?start=" + csong.sid + "g" + csong.ssid + "g" + GetSongList.currentchannel.channelNo + "&cid=" + GetSongList.currentchannel.channelNo;
                if(GetSongList.currentchannel.channelNo==0)
                {
                    piurl += @"&context=" + GenePanel.context;
                }
                string song = "我在使用@radiodev 开发的JustListen音乐电台（http://www.radio-home.example/?post=540）收听来自" + csong.artist + "的 " + csong.title + " (From" + GetSongList.currentchannel.channelName + "MHz) ";
                // Each case fills one Parameters set that
                // ConnectionBase.ConstructUrlWithParameters turns into the share URL. Case 2
                // reuses parasina with a different message text.
                Parameters parasina = new Parameters(false);
                Parameters paraqq = new Parameters(false);
                switch (sharecate)
                {
                    case 0://新浪微博 
                        parasina.Add("appkey", "YOUR_SINA_APPKEY");
                        parasina.Add("url", piurl);
                        parasina.Add("title", song);
                        parasina.Add("source", "");
                        parasina.Add("sourceurl", "");
                        parasina.Add("content", "utf-8");
                        parasina.Add("relatedUid", "radiodev");
                        parasina.Add("pic", csong.picture);
                        url = ConnectionBase.ConstructUrlWithParameters(@"http://v.t.sina.com.cn/share/share.php", parasina);
                        break;
                    case 1://腾讯微博
                        paraqq.Add("url", piurl);
                        paraqq.Add("title", song);
                        paraqq.Add("site", "http://www.douban.fm");
                        paraqq.Add("pic", csong.picture);
                        paraqq.Add("appkey", "YOUR_QQ_APPKEY");
                        paraqq.Add("assname", "radiodev");
                        url = ConnectionBase.ConstructUrlWithParameters(@"http://v.t.qq.com/share/share.php", paraqq);
                        break;
                    case 2://人人网
                        song = "我在使用@电台作者(100000001) 开发的JustListen音乐电台（http://www.radio-home.example/?post=540）收听来自" + csong.artist + "的 " + csong.title + " (From" + GetSongList.currentchannel.channelName + "MHz) ";
                        parasina.Add("url", piurl);
                        parasina.Add("title", song);
                        url = ConnectionBase.ConstructUrlWithParameters(@"http://www.connect.renren.com/share/sharer", parasina);
                        break;
                    default:
                        break;
                }
            }
            return url;
        }

        /// <summary>
        /// 音乐分享—到新浪微博
        /// </summary>
        private void image10_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string shareurl = ShareSongInfo(0);
            if (shareurl == "") return;
            // Process.Start with a URL opens it in the system's default handler, normally the
            // browser.
            Process.Start(shareurl);
        }

        /// <summary>
        /// 音乐分享—到腾讯微博
        /// </summary>
        private void image11_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string shareurl = ShareSongInfo(1);
            if (shareurl == "") return;
            Process.Start(shareurl);
        }

        /// <summary>
        /// 音乐分享—到人人网
        /// </summary>
        private void image12_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string shareurl = ShareSongInfo(2);
            if (shareurl == "") return;
            Process.Start(shareurl);
        }

        #endregion
        #region 获取其他信息
        /// <summary>
        /// 进入“歌手作品列表”界面
        /// </summary>
        private void image14_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Ignored while label1 still shows "JustListen".
            if (label1.Content.ToString() == "JustListen") return;
            ThreadPool.QueueUserWorkItem(delegate
            {
                // Switches to a category-2 search channel using the artist context in
                // SearchPanel.musiciancontext, then loads a song from it.
                GetSongList.currentchannel = new Channel(2, 0, "搜索音乐");
                GenePanel.context = SearchPanel.musiciancontext;
                getsong.Next(true);
            });
        }

        /// <summary>
        /// 进入“相似专辑”界面
        /// </summary>
        private void image15_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Ignored while label2 still holds its initial slogan text.
            if (label2.Content.ToString() == "与喜欢的音乐不期而遇") return;
            ThreadPool.QueueUserWorkItem(delegate
            {
                // Same as the artist follow, but with SearchPanel.albumcontext.
                GetSongList.currentchannel = new Channel(2, 0, "搜索音乐");
                GenePanel.context = SearchPanel.albumcontext;
                getsong.Next(true);
            });
        }
        /// <summary>
        /// 进入“MV”界面
        /// </summary>
        private void image16_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens a separate MVWindow, leaving playback here untouched.
            MVWindow mvwd = new MVWindow();
            mvwd.Show();
        }
        #endregion
        #endregion
    }
}
