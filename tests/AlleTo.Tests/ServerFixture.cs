using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace AlleTo.Tests
{
    /// <summary>
    /// Starts the stand-in server on a free loopback port and sends every request through it.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public readonly RadioServer.RadioServer Server;

        public ServerFixture()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Server = new RadioServer.RadioServer(port);
            Server.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port + "/");
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }

    /// <summary>
    /// The requests and page reads of the panels that can't load here.
    /// </summary>
    public static class Radio
    {
        /// <summary>
        /// Signs in with a fresh cookie container, as LoginPanel.UpdateCaptcha and button1_Click do.
        /// </summary>
        public static LogOnResult SignIn(string alias, string password)
        {
            ConnectionBase.cc = new CookieContainer(1000, 1000, 100000);
            string captcha = new ConnectionBase(false).Get("http://douban.fm/j/new_captcha").Trim('"');
            Parameters parameters = new Parameters(false);
            parameters.Add("source", "radio");
            parameters.Add("alias", alias);
            parameters.Add("form_password", password);
            parameters.Add("captcha_solution", "abcd");
            parameters.Add("captcha_id", captcha);
            parameters.Add("from", "mainsite");
            parameters.Add("remember", "on");
            return LogOnResult.FromJson(new ConnectionBase(false).Post("http://douban.fm/j/login", Encoding.UTF8.GetBytes(parameters.ToString())));
        }

        /// <summary>
        /// The uid that PlayerPanel.HasLogined reads from the home page; empty when signed out.
        /// </summary>
        public static string Uid()
        {
            string page = new ConnectionBase(false).Get("http://douban.fm/");
            return Regex.Match(page, @"var\s*globalConfig\s*=\s*{\s*uid\s*:\s*'(\d*)'", RegexOptions.IgnoreCase).Groups[1].Value;
        }

        /// <summary>
        /// The liked or banned count that OperationPanel reads from the home page.
        /// </summary>
        public static int Count(string type)
        {
            string page = new ConnectionBase(false).Get("http://douban.fm/");
            string block = Regex.Matches(page, "<div class=\"login\">(\\s.*?)*</ul>", RegexOptions.IgnoreCase)[0].Value;
            string pattern = type == "liked" ? @"<a href=""/mine\?type=liked"" target=""_blank"">加红心<i>(\d+)</i>首</a>"
                : @"<a href=""/mine\?type=banned"" target=""_blank""><i>(\d+)</i>首不再播放</a>";
            return int.Parse(Regex.Match(block, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value);
        }

        /// <summary>
        /// Runs start and waits for the song it brings; null when FailLoaded is raised instead.
        /// </summary>
        public static Song Await(GetSongList songs, Action start)
        {
            TaskCompletionSource<Song> done = new TaskCompletionSource<Song>();
            GetSongList.NextCompletedEventHandler completed = (sender, song) => done.TrySetResult(song);
            GetSongList.FailLoadedEventHandler failed = () => done.TrySetResult(null);
            songs.NextCompleted += completed;
            songs.FailLoaded += failed;
            try
            {
                start();
                Assert.True(done.Task.Wait(20000), "neither NextCompleted nor FailLoaded was raised");
                return done.Task.Result;
            }
            finally
            {
                songs.NextCompleted -= completed;
                songs.FailLoaded -= failed;
            }
        }

        /// <summary>
        /// A new list of the current channel, asked for as GetSongList asks.
        /// </summary>
        public static PlayListResult List()
        {
            Parameters p = new Parameters();
            p.Add("type", "n");
            p.Add("channel", GetSongList.currentchannel.channelNo.ToString());
            p.Add("cate", GetSongList.currentchannel.cate.ToString());
            p.Add("from", "radio");
            return PlayListResult.FromJson(new ConnectionBase().Get(ConnectionBase.ConstructUrlWithParameters("http://douban.fm/j/mine/playlist", p)));
        }
    }
}
