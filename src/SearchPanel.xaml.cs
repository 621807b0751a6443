/*
 * Looks up a musician, an album or a music video by fetching a search results page and picking
 * fields out of its HTML with regular expressions. button1_Click fetches on a pool thread, then
 * parses and fills the image and text blocks on the UI thread. When the first result has a listen
 * link, it stores a context string and shows button2. button2_Click hands that string to
 * GenePanel.context, sets a search channel and asks the player for the next song. The static
 * CanFollow methods repeat a lookup synchronously and write their shared static field only on
 * success.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Threading;

namespace AlleTo
{
    /// <summary>
    /// SearchPanel.xaml 的交互逻辑
    /// </summary>
    public partial class SearchPanel : UserControl
    {
        /// <summary>
        /// Payload from the last result that had a listen link. A later search without one hides
        /// button2 but keeps this value.
        /// </summary>
        string context = "";
        /// <summary>
        /// Static, so one value is shared by all instances. Only a true return from the matching
        /// CanFollow method writes it; otherwise the previous value remains.
        /// </summary>
        public static string musiciancontext = "";
        public static string albumcontext = "";
        public static string mvurl = "";

        public SearchPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This panel has no login check, so leaving the grid always puts stackPanel2 and
        /// stackPanel3 back, which also removes this panel.
        /// </summary>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            MainWindow mwnd = (MainWindow)Application.Current.MainWindow;
            mwnd.stackPanel1.Children.Clear();
            mwnd.stackPanel1.Children.Add(mwnd.stackPanel2);
            mwnd.stackPanel1.Children.Add(mwnd.stackPanel3);
        }

        /// <summary>
        /// Blocks the calling thread on the request. A missing response, musician block or listen
        /// link each yield false without touching musiciancontext.
        /// </summary>
        public static bool CanFollowMusician(string musician)
        {
            Parameters parameter = new Parameters();
            parameter.Add("search_text", musician);
            string requestUrl = ConnectionBase.ConstructUrlWithParameters("http://music.douban.com/subject_search", parameter);
            ConnectionBase conn = new ConnectionBase();

            string rawresult = conn.Get(requestUrl);
            if (string.IsNullOrEmpty(rawresult)) return false;

            // The lazy .*? with Singleline ends at the first </ul> after the opening div, so each
            // match covers one musician result, and only collection[0] is used.
            MatchCollection collection = Regex.Matches(rawresult, "<div class=\\\"result-item musician\\\".*?>.*?</ul>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (collection.Count == 0)
            {
                return false;
            }
            else
            {
                string musicianinfo = collection[0].Groups[0].Value;
                MatchCollection listenlinks = Regex.Matches(musicianinfo, "title=\"去FM收听\"");
                if (listenlinks.Count > 0)
                {
                    string anchor = Regex.Match(musicianinfo, "<a.*?class=\\\"nbg\\\".*?/?>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[0].Value;
                    string href = Regex.Match(anchor, ".*?href=\\\"([^\\\"]+)\\\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
                    // Keeps href from index 33 and drops its last character, so href must be at
                    // least 34 characters long. A 40-character href gives Substring(33, 6),
                    // characters 33 to 38.
                    musiciancontext = "channel:0|musician_id:" + href.Substring(33, href.Length - 34);
                    return true;
                }
                else return false;
            }
        }

        public static bool CanFollowAlbum(string album)
        {
            Parameters parameter = new Parameters();
            parameter.Add("search_text", album);
            string requestUrl = ConnectionBase.ConstructUrlWithParameters("http://music.douban.com/subject_search", parameter);
            ConnectionBase conn = new ConnectionBase();

            string rawresult = conn.Get(requestUrl);
            if (string.IsNullOrEmpty(rawresult)) return false;

            // Each album result is a <tr class="item"> row, and the lazy match ends at that row's
            // own </tr>. Only the first row is used.
            MatchCollection collection = Regex.Matches(rawresult, "<tr.*?class=\\\"item\\\">.*?</tr>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (collection.Count == 0)
            {
                return false;
            }
            else
            {
                string albuminfo = collection[0].Groups[0].Value;
                MatchCollection listenlinks = Regex.Matches(albuminfo, "title=\"去FM收听\"");
                if (listenlinks.Count > 0)
                {
                    string anchor = Regex.Match(albuminfo, "<a.*?class=\\\"nbg\\\".*?/?>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[0].Value;
                    string href = Regex.Match(anchor, ".*?href=\\\"([^\\\"]+)\\\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
                    // Same shape as in CanFollowMusician but starting one character earlier: a
                    // 40-character href gives Substring(32, 7), characters 32 to 38.
                    albumcontext = "channel:0|subject_id:" + href.Substring(32, href.Length - 33);
                    return true;
                }
                else return false;
            }
        }

        public static bool CanFollowMV(string song,string artist)
        {
            Parameters parameter = new Parameters();
            parameter.Add("searchType", "mv");
            // Song and artist are joined with a space into one keyword.
            parameter.Add("keyword", song + " " + artist);
            string requestUrl = ConnectionBase.ConstructUrlWithParameters("http://www.yinyuetai.com/search/mv", parameter);
            ConnectionBase conn = new ConnectionBase();

            string rawresult = conn.Get(requestUrl);
            if (string.IsNullOrEmpty(rawresult)) return false;
            // A no-result marker on the page means false even if other markup would match.
            MatchCollection nullcollection = Regex.Matches(rawresult, "<div class=\"noResult\">");
            if (nullcollection.Count != 0) return false;

            MatchCollection collection = Regex.Matches(rawresult, "<div class=\"title mv_title\".*?</div>", RegexOptions.Singleline);
            if (collection.Count == 0) return false;

            // Only the first mv_title block is read, and the lazy capture takes its first href.
            Match suburl = Regex.Match(collection[0].Groups[0].Value, "href=\"([^\\\"]+?)\"");
            // Substring(7) drops the first seven characters of the captured link, so the link must
            // be at least seven long. The rest goes between the fixed player prefix and /v_0.swf.
            mvurl = "http://www.yinyuetai.com/video/player/" + suburl.Groups[1].Value.Substring(7) + "/v_0.swf";
            return true;
        }

        /// <summary>
        /// Clears the old result first, so a failed or empty search doesn't leave the previous
        /// picture and text on screen, or the listen button for the previous result.
        /// </summary>
        public void button1_Click(object sender, RoutedEventArgs e)
        {
            textBlock1.Text = "";
            textBlock2.Text = "";
            textBlock3.Text = "";
            textBlock4.Text = "";
            image1.Source = null;
            button2.IsEnabled = false;
            button2.Opacity = 0;
            // The text box is read here and the radio buttons inside the dispatcher call, because
            // WPF controls may only be touched on the UI thread.
            Parameters parameter = new Parameters();
            // The trimmed text and the finished URL are built on the UI thread and captured by the
            // lambda.
            parameter.Add("search_text", textBox1.Text.Trim());
            string requestUrl = ConnectionBase.ConstructUrlWithParameters("http://music.douban.com/subject_search", parameter);

            ThreadPool.QueueUserWorkItem((state) =>
                {
                    // The request runs on the pool thread, so the window stays responsive while
                    // it waits.
                    ConnectionBase conn = new ConnectionBase();
                    string rawresult = conn.Get(requestUrl);
                    // Invoke holds the pool thread until this delegate finishes, so parsing and
                    // every control update happen on the UI thread.
                    this.Dispatcher.Invoke(new Action(() =>
                        {
                            // A null or empty response ends here after setting only the error
                            // message.
                            if (string.IsNullOrEmpty(rawresult))
                            {
                                textBlock1.Text = "搜索失败，请检查网络或者尝试重新搜索！";
                                return;
                            }

                            // radioButton1 selects a musician search and radioButton2 an album
                            // search, and each parses the same page differently. With neither
                            // checked, nothing is shown.
                            if (radioButton1.IsChecked.Value)
                            {
                                MatchCollection collection = Regex.Matches(rawresult, "<div class=\\\"result-item musician\\\".*?>.*?</ul>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                                if (collection.Count == 0)
                                {
                                    textBlock1.Text = "没有搜索结果或者搜索到的音乐人非豆瓣音乐人，无法收听！";

                                }
                                else
                                {
                                    string musicianinfo = collection[0].Groups[0].Value;

                                    // Only the first match counts. If no answer_pic image is
                                    // found, imgurl is empty and no picture is shown.
                                    string imginfo = Regex.Match(musicianinfo, "<img.*?class=\\\"answer_pic\\\".*?/?>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[0].Value;
                                    string imgurl = Regex.Match(imginfo, ".*?src=\\\"([^\\\"]+)\\\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;


                                    if (imgurl != "") image1.Source = new BitmapImage(new Uri(imgurl, UriKind.Absolute));

                                    string anchor = Regex.Match(musicianinfo, "<a.*?class=\\\"nbg\\\".*?/?>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[0].Value;
                                    // The nbg anchor's title attribute is the displayed name, and
                                    // the same anchor later supplies the href.
                                    string title = Regex.Match(anchor, ".*?title=\\\"([^\\\"]+)\\\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
                                    textBlock1.Text = title;

                                    // The label is added without a colon, so any separator comes
                                    // from the captured text. An empty capture gives the fixed
                                    // placeholder instead.
                                    string Genreinfo = Regex.Match(musicianinfo, "<span>流派</span>([^\\\"]+?)</li>", RegexOptions.IgnorePatternWhitespace).Groups[1].Value;

                                    if (string.IsNullOrEmpty(Genreinfo)) Genreinfo = "流派：暂无";
                                    else Genreinfo = "流派" + Genreinfo.Trim();
                                    textBlock2.Text = Genreinfo;

                                    string Styleinfo = Regex.Match(musicianinfo, "<span>风格</span>([^\\\"]+?)</li>", RegexOptions.IgnorePatternWhitespace).Groups[1].Value;

                                    if (string.IsNullOrEmpty(Styleinfo)) Styleinfo = "风格：暂无";
                                    else Styleinfo = "风格" + Styleinfo.Trim();
                                    textBlock3.Text = Styleinfo;

                                    // Album names are joined with 、 and only &amp; is decoded, so
                                    // other entities stay as written. With albums A and B the text
                                    // becomes 热门专辑：A、B、 and the Trim below removes the trailing
                                    // separator. With no albums it stays 热门专辑：.
                                    string albuminfo = Regex.Match(musicianinfo, "<span>热门专辑</span>.*?</li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[0].Value;
                                    // The text inside each link is taken as one album name.
                                    MatchCollection collectionalbum = Regex.Matches(albuminfo, "<a href=.*?>([^\\\"]+)</a>");
                                    textBlock4.Text = "热门专辑：";
                                    for (int i = 0; i < collectionalbum.Count; i++)
                                        textBlock4.Text += collectionalbum[i].Groups[1].Value.Replace("&amp;", "&") + "、";

                                    textBlock4.Text = textBlock4.Text.Trim(new char[] { '、' });

                                    // A listen link in the result block makes the musician
                                    // playable. Without one, button2 stays hidden and context
                                    // keeps its old value.
                                    MatchCollection listenlinks = Regex.Matches(musicianinfo, "title=\"去FM收听\"");
                                    if (listenlinks.Count > 0)
                                    {
                                        string href = Regex.Match(anchor, ".*?href=\\\"([^\\\"]+)\\\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
                                        // Derived from the anchor's href exactly as in
                                        // CanFollowMusician. An opacity of 0.6 makes the button
                                        // visible.
                                        context = "channel:0|musician_id:" + href.Substring(33, href.Length - 34);
                                        button2.IsEnabled = true;
                                        button2.Opacity = 0.6;
                                    }
                                    else
                                    {
                                        button2.IsEnabled = false;
                                        button2.Opacity = 0;
                                    }
                                }
                            }
                            else if (radioButton2.IsChecked.Value)
                            {
                                // Album results are table rows, and only the first row is shown.
                                MatchCollection collection = Regex.Matches(rawresult, "<tr.*?class=\\\"item\\\">.*?</tr>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                                if (collection.Count == 0)
                                {
                                    textBlock1.Text = "没有搜索结果或者搜索到的专辑版权非豆瓣所有，无法收听！";
                                }
                                else
                                {
                                    string albuminfo = collection[0].Groups[0].Value;
                                    // Takes the first img in the row, whatever its class.
                                    string imginfo = Regex.Match(albuminfo, "<img.*?/?>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[0].Value;
                                    string imgurl = Regex.Match(imginfo, ".*?src=\\\"([^\\\"]+)\\\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
                                    
                                    // Replace swaps every spic in the URL for lpic, not just one
                                    // path segment. A row without an image shows no picture.
                                    if (imgurl != "") image1.Source = new BitmapImage(new Uri(imgurl.Replace("spic","lpic"), UriKind.Absolute));

                                    string anchor = Regex.Match(albuminfo, "<a.*?class=\\\"nbg\\\".*?/?>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[0].Value;
                                    string title = Regex.Match(anchor, ".*?title=\\\"([^\\\"]+)\\\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
                                    textBlock1.Text = title;

                                    // The first pl paragraph holds the album details; without one,
                                    // textBlock2 stays empty.
                                    string albumdetail = Regex.Match(albuminfo, "<p class=\"pl\">([^\\\"]+)</p>").Groups[1].Value;
                                    textBlock2.Text = albumdetail;

                                    MatchCollection listenlinks = Regex.Matches(albuminfo, "title=\"去FM收听\"");
                                    if(listenlinks.Count > 0)
                                    {
                                        string href = Regex.Match(anchor, ".*?href=\\\"([^\\\"]+)\\\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
                                        // Derived as in CanFollowAlbum, so an album is keyed by
                                        // subject_id rather than musician_id.
                                        context = "channel:0|subject_id:" + href.Substring(32, href.Length - 33);
                                        button2.IsEnabled = true;
                                        button2.Opacity = 0.6;
                                    }
                                    else
                                    {
                                        button2.IsEnabled = false;
                                        button2.Opacity = 0;
                                    }


                                }
                            }
                        }));
                });
        }

        /// <summary>
        /// Switches playback to the search result. currentchannel and GenePanel.context are set
        /// before Next() so the next song request uses this payload. The main panel gets back its
        /// two normal panels, and stackPanel3's first child must be the PlayerPanel or the cast throws.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            GetSongList.currentchannel = new Channel(2, 0, "搜索音乐");
            GenePanel.context = context;
            MainWindow mwnd = (MainWindow)Application.Current.MainWindow;
            mwnd.stackPanel1.Children.Clear();
            mwnd.stackPanel1.Children.Add(mwnd.stackPanel2);
            mwnd.stackPanel1.Children.Add(mwnd.stackPanel3);
            PlayerPanel playerpanel = (PlayerPanel)mwnd.stackPanel3.Children[0];
            // Here Next() runs on the UI thread, whereas ChannelPanel calls it from a pool thread.
            playerpanel.getsong.Next();
        }
    }
}
