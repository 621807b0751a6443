/*
 * Shows profiles two at a time in a paged panel, fetching them in batches over HTTP into a shared
 * list and letting the user start playback from either one. The category labels set cate and
 * restart, and the arrow images move panelpage; both then call LoadGeneBox. On a thread-pool
 * thread, LoadGeneBox fetches a batch only when the target screen would run past the list, then
 * fills the two boxes through the Dispatcher. Loads take turns on a lock on muggy, and a failed or
 * short fetch queues itself again up to three times before a message appears in label5. Clicking a
 * box or its button stores that profile's radio ID in the static context, puts the main window
 * back to its player panels and asks the player for the next song.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Threading;
using System.Windows;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using AlleTo.Model;
using AlleTo.SubModel;

namespace AlleTo
{
    public partial class GenePanel : UserControl
    {

        /// <summary>
        /// Count of batches fetched for the current category; each request asks for offset page*4,
        /// so page=2 requests offset 8.
        /// </summary>
        public int page = 0;
        /// <summary>
        /// Index of the screen being shown; screen n shows list entries 2n and 2n+1.
        /// </summary>
        private int panelpage = 0;
        /// <summary>
        /// Consecutive failed or short loads; LoadGeneBox shows the error once it passes 3.
        /// </summary>
        private int failcount = 0;
        /// <summary>
        /// Set by the category labels. The next load empties the list and restarts paging.
        /// </summary>
        private bool restart = false;
        /// <summary>
        /// Selects the request LoadGeneBox sends: 0 and 1 post to two list endpoints and parse with
        /// AddNewMuggy, 2 sends a GET and parses with AddPrivateMuggy. The default 0 matches image1
        /// being highlighted in the constructor.
        /// </summary>
        private int cate ;
        /// <summary>
        /// RadioIDs of the two profiles on screen, set by each successful load and read by the
        /// click handlers to build context.
        /// </summary>
        private string radioID1 ="";
        private string radioID2 = "";
        /// <summary>
        /// Holds the fetched profiles in MuggyList and also serves as the lock object that keeps
        /// loads one at a time.
        /// </summary>
        public Muggy muggy;
        /// <summary>
        /// Pointed at muggy.MuggyList after each fetch; LoadPrivateGeneBox writes into its entries
        /// by index.
        /// </summary>
        private List<GeneInfo> geneinfo;
        /// <summary>
        /// Static, so it keeps the last chosen profile's value across panel instances; each click
        /// sets it to "channel:0|muggy:" plus a radio ID.
        /// </summary>
        public static string context = "";

        public GenePanel()
        {
            // Highlights the first category and hides the others, then loads screen 0 of category
            // 0.
            this.InitializeComponent();
            this.image1.Opacity = 0.7;
            this.image2.Opacity = 0;
            this.image3.Opacity = 0;
            this.label3.Opacity = 0;
            muggy = new Muggy();
            geneinfo = new List<GeneInfo>();
            LoadGeneBox();
        }

         //进行检测
        private void label1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The opacity 0.7 marks the selected category and 0 hides the markers of the others.
            this.image1.Opacity = 0.7;
            this.image2.Opacity = 0;
            this.image3.Opacity = 0;
            this.cate = 0;
            // Paging restarts for the new category so requests begin again at offset 0. The next
            // load clears the list before it fetches, so entries from the old category are not
            // mixed in.
            restart = true;
            panelpage = 0;
            LoadGeneBox();

        }

        //最新收藏
        private void label2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.image1.Opacity = 0;
            this.image2.Opacity = 0.7;
            this.image3.Opacity = 0;
            this.cate = 1;
            restart = true;
            panelpage = 0;
            LoadGeneBox();
        }

        //个人检测结果
        private void label3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        //加载基因库
        private void LoadGeneBox()
        {
            // The HTTP request runs on a pool thread so the UI stays responsive; label and box
            // contents are set through Dispatcher.Invoke.
            ThreadPool.QueueUserWorkItem
              (
                  (state) =>
                  {
                      // The load keeps the screen it was started for. A page turn during it
                      // starts a load of its own.
                      int panelpage = this.panelpage;
                      // Loads run one at a time, so no two fetch the same offset or change the
                      // list together, and a category switch clears the list only after the load
                      // before it has added its entries.
                      lock (muggy)
                      {
                      if (restart)
                      {
                          restart = false;
                          page = 0;
                          muggy.MuggyList.Clear();
                      }
                      // Fetch only when the screen about to be shown needs more profiles than
                      // are held. Each request starts at offset page*4. For example, with none
                      // held and panelpage=0, 2 > 0, so offset 0 is fetched. With four held,
                      // panelpage=1 gives 4 > 4, so no fetch. Then panelpage=2 gives 6 > 4, so
                      // offset 4 is fetched.
                      if ((panelpage + 1) * 2 > muggy.MuggyList.Count)
                      {
                          // s carries the offset into the server's list; ck is always sent as
                          // "null".
                          Parameters p = new Parameters();
                          p.Add("s", (page * 4).ToString());
                          p.Add("ck", "null");
                          string reply = "";
                          // cate 2 uses a GET with no parameters, so s is not sent for it.
                          if (cate == 0)
                              reply = new ConnectionBase().Post("http://labs.douban.com/j/muggy/j_popular_gene", Encoding.UTF8.GetBytes(p.ToString()));
                          else if (cate == 1)
                              reply = new ConnectionBase().Post("http://labs.douban.com/j/muggy/j_recent_gene", Encoding.UTF8.GetBytes(p.ToString()));
                          else if (cate == 2)
                              reply = new ConnectionBase().Get("http://labs.douban.com/muggy/mine");

                          // Only null counts as a failed request here; an empty string goes on to
                          // parsing.
                          if (reply == null)
                          {
                              // failcount is shared by both failure paths. A retry queues a new
                              // load, which starts once this one has returned. The fourth
                              // consecutive failure shows the message, stops retrying and resets
                              // the counter.
                              failcount++;
                              if (failcount > 3)
                              {
                                  failcount = 0;
                                  this.Dispatcher.Invoke(new Action(() => { this.label5.Opacity = 1; this.label5.Content = "加载失败，请检查网络或者点击重试！"; }));
                              }
                              else
                                  LoadGeneBox();
                              return;
                          }
                          else
                          {
                              if(cate==0||cate==1)
                                  muggy.AddNewMuggy(reply);
                              else if(cate==2)
                                  muggy.AddPrivateMuggy(reply);
                              // page advances after every reply that is not null, even one the
                              // check below treats as short, so a retry asks for the next offset.
                              geneinfo = muggy.MuggyList;
                              page++;
                              // The screen's second entry must exist. With panelpage=1 and five
                              // entries, 5 <= 3 is false and the screen is shown; with three
                              // entries, 3 <= 3 is true and it counts as a failure.
                              if (geneinfo.Count <= panelpage * 2 + 1)
                              {
                                  failcount++;
                                  if (failcount > 3)
                                  {
                                      failcount = 0;
                                      this.Dispatcher.Invoke(new Action(() => { this.label5.Opacity = 1; this.label5.Content = "加载失败，请检查网络或者点击重试！"; }));
                                  }
                                  else
                                      LoadGeneBox();
                                  return;
                              }
                              // A full screen clears the failure count so later failures get their
                              // own three retries.
                              failcount = 0;
                          }
                      }
                          // Both indices exist here, because either the fetch was skipped when the
                          // list already held at least (panelpage+1)*2 entries, or the check above
                          // passed; geneinfo was pointed at MuggyList by a fetch.
                          radioID1 = geneinfo[panelpage * 2].RadioID;
                          radioID2 = geneinfo[panelpage * 2 + 1].RadioID;
                          // Invoke blocks until the UI update has run, so no other load changes
                          // geneinfo while it is read. Each entry needs at least seven SingerName
                          // items, or indexing throws.
                          this.Dispatcher.Invoke(new Action(() => 
                          {
                              this.label5.Opacity = 0;
                              // Photo is URL-unescaped and must form an absolute URI, or the Uri
                              // constructor throws.
                              this.defGeneBox1.image1.Source = new BitmapImage(new Uri(Uri.UnescapeDataString(
                              geneinfo[panelpage * 2].Photo), UriKind.Absolute));
                              this.defGeneBox1.button1.Content = geneinfo[panelpage * 2].NickName;
                              this.defGeneBox1.label2.Content = geneinfo[panelpage * 2].SingerName[0];
                              this.defGeneBox1.label3.Content = geneinfo[panelpage * 2].SingerName[1];
                              this.defGeneBox1.label4.Content = geneinfo[panelpage * 2].SingerName[2];
                              this.defGeneBox1.label5.Content = geneinfo[panelpage * 2].SingerName[3];
                              this.defGeneBox1.label6.Content = geneinfo[panelpage * 2].SingerName[4];
                              this.defGeneBox1.label7.Content = geneinfo[panelpage * 2].SingerName[5];
                              this.defGeneBox1.label8.Content = geneinfo[panelpage * 2].SingerName[6];

                              this.defGeneBox2.image1.Source = new BitmapImage(new Uri(Uri.UnescapeDataString(
                              geneinfo[panelpage * 2 + 1].Photo), UriKind.Absolute));
                              this.defGeneBox2.button1.Content = geneinfo[panelpage * 2 + 1].NickName;
                              this.defGeneBox2.label2.Content = geneinfo[panelpage * 2 + 1].SingerName[0];
                              this.defGeneBox2.label3.Content = geneinfo[panelpage * 2 + 1].SingerName[1];
                              this.defGeneBox2.label4.Content = geneinfo[panelpage * 2 + 1].SingerName[2];
                              this.defGeneBox2.label5.Content = geneinfo[panelpage * 2 + 1].SingerName[3];
                              this.defGeneBox2.label6.Content = geneinfo[panelpage * 2 + 1].SingerName[4];
                              this.defGeneBox2.label7.Content = geneinfo[panelpage * 2 + 1].SingerName[5];
                              this.defGeneBox2.label8.Content = geneinfo[panelpage * 2 + 1].SingerName[6];
                          }
                          ));

                          // Each load runs these lines, so removing the handlers before adding
                          // them keeps exactly one subscription of each instead of one more per
                          // load.
                          this.defGeneBox1.ButtonClicked -= new DefGeneBox.ButtonClickedEventHandler(Button1_Clicked);
                          this.defGeneBox2.ButtonClicked -= new DefGeneBox.ButtonClickedEventHandler(Button2_Clicked);
                          this.defGeneBox1.ButtonClicked += new DefGeneBox.ButtonClickedEventHandler(Button1_Clicked);
                          this.defGeneBox2.ButtonClicked += new DefGeneBox.ButtonClickedEventHandler(Button2_Clicked);
                      }
                  }
              );
        }

        /// <summary>
        /// Fetches the user's own page with a GET and parses its gene cards by regular expression
        /// into geneinfo. Unlike LoadGeneBox it neither locks muggy nor changes paging state.
        /// </summary>
        private void LoadPrivateGeneBox()
        {
            ThreadPool.QueueUserWorkItem
                (
                    (state) =>
                    {
                        string reply = new ConnectionBase().Get("http://labs.douban.com/muggy/mine");
                        // Here an empty reply fails as well as a null one, and the message is
                        // shown at once with no retry.
                        if (string.IsNullOrEmpty(reply))
                            this.Dispatcher.Invoke(new Action(() => { this.label5.Opacity = 1; this.label5.Content = "加载失败，请检查网络或者点击重试！"; }));
                        else
                        {
                            // The pattern matches from the first gene-card list item to the
                            // closing list tag, case-insensitively.
                            Match match = Regex.Match(reply, "<li id=.*?class=\"gene-card\">(\\s+.*)+?\\s+</ol>", RegexOptions.IgnoreCase);
                            if (match.Groups.Count <= 1)
                                this.Dispatcher.Invoke(new Action(() => { this.label5.Opacity = 1; this.label5.Content = "您还没有检测基因，也没有收藏别人的哦，还不快去！"; }));
                            else
                            {
                                for (int i = 0; i < match.Groups.Count - 2; i++)
                                {
                                    string gene = match.Groups[i].Value;
                                    Match muggyid = Regex.Match(gene, "id=\\\"gid\\\" value=\\\"([^\\\"]+)\\\"");
                                    // Writes into existing geneinfo entries at index i, so
                                    // geneinfo must already hold an entry for each i the loop
                                    // reaches.
                                    geneinfo[i].GeneID = muggyid.Groups[1].Value;
                                    Match nickname = Regex.Match(gene, "alt=\\\"([^\\\"]+)\\\"");
                                    geneinfo[i].NickName = nickname.Groups[1].Value;
                                    Match photo = Regex.Match(gene, "src=\\\"([^\\\"]+)\\\"");
                                    geneinfo[i].Photo = photo.Groups[1].Value;
                                    Match userid = Regex.Match(gene, "<a class=\\\"user-info-name\\\" href=\\\"/muggy/([^\\\"]+)\\\">");
                                    geneinfo[i].UserID = userid.Groups[1].Value;
                                    Match singername = Regex.Match(gene, "<a class=\\\"user-info-name\\\" href=\\\"/muggy/([^\\\"]+)\\\">");
                                    // Appends seven values, the count the display code in
                                    // LoadGeneBox reads from SingerName.
                                    for (int j = 0; j < 7; j++)
                                    {
                                        geneinfo[i].SingerName.Add(singername.Groups[i].Value);
                                    }
                                    Match radioID = Regex.Match(gene, "<a href=\\\"http://douban.fm/?context=channel:0|muggy:([^\\\"]+)\\\" target=\\\"_blank\\\"></a>");
                                    geneinfo[i].RadioID = radioID.Groups[1].Value;
                                }
                            }
                        }
                    }
                );
        }

        /// <summary>
        /// Clears the main window's stackPanel1 and adds back stackPanel2 and stackPanel3, so
        /// leaving the panel removes it from view and shows those two panels again.
        /// </summary>
        private void Grid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            MainWindow window = System.Windows.Application.Current.MainWindow as MainWindow;
            window.stackPanel1.Children.Clear();
            window.stackPanel1.Children.Add(window.stackPanel2);
            window.stackPanel1.Children.Add(window.stackPanel3);
        }

        /// <summary>
        /// The arrow images use 1 under the pointer and 0.6 otherwise, the same value the next
        /// arrow gives the previous arrow when it appears.
        /// </summary>
        private void image5_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.image5.Opacity = 1;
        }

        private void image5_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.image5.Opacity = 0.6;
        }

        private void image4_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.image4.Opacity = 1;
        }

        private void image4_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.image4.Opacity = 0.6;
        }

        /// <summary>
        /// Moves forward only when the current screen is full. With panelpage=0 and one entry, 1
        /// &lt; 2 returns; with two entries it moves to screen 1 and shows the previous arrow.
        /// </summary>
        private void image5_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (muggy.MuggyList.Count < (panelpage + 1) * 2)
                return;
            panelpage++;
            if (panelpage == 1)
                this.image4.Opacity = 0.6;
            LoadGeneBox();
        }

        private void image4_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Going below screen 0 is undone and the previous arrow is hidden; any other step back
            // reloads, usually from entries already held, so no fetch is needed.
            panelpage--;
            if (panelpage < 0)
            {
                panelpage++;
                this.image4.Opacity = 0;
            }
            else
                LoadGeneBox();
        }

        /// <summary>
        /// Clicking the box area plays the profile on the left: it stores its radio ID in context,
        /// shows the player panels in place of this one and calls Next(true) on the PlayerPanel
        /// that must be the first child of stackPanel3.
        /// </summary>
        private void defGeneBox1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            GetSongList.currentchannel = new Channel(2, 0, "私人基因");
            context = "channel:0|muggy:" + radioID1;
            MainWindow window = System.Windows.Application.Current.MainWindow as MainWindow;
            window.stackPanel1.Children.Clear();
            window.stackPanel1.Children.Add(window.stackPanel2);
            window.stackPanel1.Children.Add(window.stackPanel3);
            PlayerPanel player = (PlayerPanel)window.stackPanel3.Children[0];
            player.getsong.Next(true);
        }

        /// <summary>
        /// Does the same as the left box, but with radioID2 from the profile on the right.
        /// </summary>
        private void defGeneBox2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            GetSongList.currentchannel = new Channel(2, 0, "私人基因");
            context = "channel:0|muggy:" + radioID2;
            MainWindow window = System.Windows.Application.Current.MainWindow as MainWindow;
            window.stackPanel1.Children.Clear();
            window.stackPanel1.Children.Add(window.stackPanel2);
            window.stackPanel1.Children.Add(window.stackPanel3);
            PlayerPanel player = (PlayerPanel)window.stackPanel3.Children[0];
            player.getsong.Next(true);
        }

        /// <summary>
        /// Handles the left box's ButtonClicked event that LoadGeneBox subscribes, with the same
        /// effect as clicking that box.
        /// </summary>
        private void Button1_Clicked(object sender)
        {
            GetSongList.currentchannel = new Channel(2, 0, "私人基因");
            context = "channel:0|muggy:" + radioID1;
            MainWindow window = System.Windows.Application.Current.MainWindow as MainWindow;
            window.stackPanel1.Children.Clear();
            window.stackPanel1.Children.Add(window.stackPanel2);
            window.stackPanel1.Children.Add(window.stackPanel3);
            PlayerPanel player = (PlayerPanel)window.stackPanel3.Children[0];
            player.getsong.Next(true);
        }

        /// <summary>
        /// Handles the right box's ButtonClicked event and uses radioID2, so it plays whichever
        /// profile the last load put on the right.
        /// </summary>
        private void Button2_Clicked(object sender)
        {
            GetSongList.currentchannel = new Channel(2, 0, "私人基因");
            context = "channel:0|muggy:" + radioID2;
            MainWindow window = System.Windows.Application.Current.MainWindow as MainWindow;
            window.stackPanel1.Children.Clear();
            window.stackPanel1.Children.Add(window.stackPanel2);
            window.stackPanel1.Children.Add(window.stackPanel3);
            PlayerPanel player = (PlayerPanel)window.stackPanel3.Children[0];
            player.getsong.Next(true);
        }


    }
}
