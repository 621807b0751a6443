// A stand-in for the servers that AlleTo talks to, which can't be had here: douban.fm (home page,
// captcha, sign-in, playlists, songs and pictures under img.douban.fm), labs.douban.com (gene
// lists), music.douban.com (search), www.yinyuetai.com (MV search and player) and the program's own
// update site. It is an HTTP proxy on a local port: every request arrives with its full URL and is
// answered by host and path, computed from catalogue.xml and from what each signed-in user has done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace RadioServer
{
    public class RadioServer
    {
        private static readonly byte[] BlankImage = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGO4cOECAATkAnECaf5bAAAAAElFTkSuQmCC");

        private class Listener
        {
            public string Id, Alias, Password, Name;
            public int Played;
            public HashSet<string> Liked = new HashSet<string>(), Banned = new HashSet<string>();
        }

        private class Reply
        {
            public int Status = 200;
            public string ContentType = "text/html; charset=utf-8";
            public byte[] Body;
            public string Cookie;
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly XElement catalogue;
        private readonly List<Listener> accounts;
        private readonly Dictionary<string, Listener> sessions = new Dictionary<string, Listener>();
        private readonly HashSet<string> captchas = new HashSet<string>();
        private readonly Dictionary<string, int> genePlays = new Dictionary<string, int>();

        /// <summary>
        /// Listens on the port for any host, as a proxy must: Mono and http.sys only hand a request
        /// for another host to a wildcard prefix.
        /// </summary>
        public RadioServer(int port)
        {
            using (Stream s = typeof(RadioServer).Assembly.GetManifestResourceStream("catalogue.xml"))
                catalogue = XElement.Load(s);
            accounts = catalogue.Elements("account").Select(a => new Listener
            {
                Id = (string)a.Attribute("id"),
                Alias = (string)a.Attribute("alias"),
                Password = (string)a.Attribute("password"),
                Name = (string)a.Attribute("name"),
                Liked = new HashSet<string>(((string)a.Attribute("likes")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            }).ToList();
            listener.Prefixes.Add("http://+:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    catch (ObjectDisposedException) { return; }
                    ThreadPool.QueueUserWorkItem(state => Handle(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            int mark = request.RawUrl.IndexOf('?');
            Cookie cookie = request.Cookies["session"];
            Reply reply;
            lock (this)
            {
                Listener user;
                sessions.TryGetValue(cookie == null ? "" : cookie.Value, out user);
                reply = Answer(request.Url.Host, request.Url.AbsolutePath, Form(mark < 0 ? "" : request.RawUrl.Substring(mark + 1)), Form(body), user);
            }
            HttpListenerResponse response = context.Response;
            response.StatusCode = reply.Status;
            response.ContentType = reply.ContentType;
            // Mono's AppendCookie does not reach the client's CookieContainer; the plain header does.
            if (reply.Cookie != null) response.Headers.Add("Set-Cookie", reply.Cookie);
            response.ContentLength64 = reply.Body.Length;
            response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            response.Close();
        }

        private Reply Answer(string host, string path, Dictionary<string, string> query, Dictionary<string, string> form, Listener user)
        {
            switch (host + path)
            {
                case "douban.fm/": return Text(HomePage(user));
                case "douban.fm/j/new_captcha":
                    string id = Guid.NewGuid().ToString("N").Substring(0, 12);
                    captchas.Add(id);
                    return Text("\"" + id + "\"");
                // Here every captcha id gets the same fixed PNG, while douban.fm draws a picture
                // of the text to type for the given id.
                case "douban.fm/misc/captcha": return Image();
                case "douban.fm/j/login": return LogIn(form);
                case "douban.fm/j/mine/playlist": return Text(PlayList(query, user));
                case "labs.douban.com/j/muggy/j_popular_gene": return Text(Genes(form, true));
                case "labs.douban.com/j/muggy/j_recent_gene": return Text(Genes(form, false));
                case "music.douban.com/subject_search": return Text(Search(Value(query, "search_text")));
                case "www.yinyuetai.com/search/mv": return Text(SearchMV(Value(query, "keyword")));
                case "www.software-site.example/player/version": return Text((string)catalogue.Attribute("version"));
            }
            // Every path on img.douban.fm, album covers and user icons alike, gets the same fixed
            // PNG, whereas the real picture host serves a different image for each path.
            if (host == "img.douban.fm") return Image();
            if (host == "douban.fm" && path.StartsWith("/song/") && Songs().Any(s => path == "/song/" + Sid(s) + ".wav"))
                return new Reply { ContentType = "audio/wav", Body = Wave(3) };
            if (host == "www.yinyuetai.com" && path.StartsWith("/video/player/"))
            {
                XElement mv = catalogue.Elements("mv").FirstOrDefault(m => path == "/video/player/" + (string)m.Attribute("id") + "/v_0.swf");
                if (mv != null) return Text("<html><body>MV: " + Html((string)mv.Attribute("song")) + " - " + Html((string)mv.Attribute("artist")) + "</body></html>");
            }
            return new Reply { Status = 404, Body = Encoding.UTF8.GetBytes("not found") };
        }

        private static Reply Text(string text)
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(text) };
        }

        private static Reply Image()
        {
            return new Reply { ContentType = "image/png", Body = BlankImage };
        }

        #region douban.fm
        private string HomePage(Listener user)
        {
            string url = user == null ? "{{= user.url }}" : "http://www.douban.com/people/" + user.Id + "/";
            string name = user == null ? "{{= user.name }}" : Html(user.Name);
            string[] counts = user == null ? new[] { "{{= user.played }}", "{{= user.liked }}", "{{= user.banned }}" }
                : new[] { user.Played.ToString(), user.Liked.Count.ToString(), user.Banned.Count.ToString() };
            return "<html><head><script>\n"
                + "var globalConfig = {uid:'" + (user == null ? "" : user.Id) + "'};\n"
                + "</script></head><body>\n"
                + "<div class=\"login\">\n"
                + "    <a href=\"" + url + "\" id=\"fm-user\">" + name + "<i></i></a>\n"
                + "    <ul>\n"
                + "        <li><a href=\"/mine?type=played\" target=\"_blank\">累积收听<i>" + counts[0] + "</i>首</a></li>\n"
                + "        <li><a href=\"/mine?type=liked\" target=\"_blank\">加红心<i>" + counts[1] + "</i>首</a></li>\n"
                + "        <li><a href=\"/mine?type=banned\" target=\"_blank\"><i>" + counts[2] + "</i>首不再播放</a></li>\n"
                + "    </ul>\n"
                + "</div>\n</body></html>";
        }

        /// <summary>
        /// A plain sign-in stand-in: an account of the catalogue, a captcha id that this server issued
        /// and any non-empty solution sign in and start a session.
        /// </summary>
        private Reply LogIn(Dictionary<string, string> form)
        {
            if (!captchas.Contains(Value(form, "captcha_id")) || Value(form, "captcha_solution") == "")
                return Text(Error(1011, "验证码不正确"));
            Listener user = accounts.FirstOrDefault(a => a.Alias == Value(form, "alias"));
            if (user == null) return Text(Error(1012, "帐号不存在"));
            if (user.Password != Value(form, "form_password")) return Text(Error(1013, "密码不正确"));
            string token = Guid.NewGuid().ToString("N");
            sessions[token] = user;
            Reply reply = Text("{\"r\":0,\"user_info\":{\"id\":" + user.Id + ",\"name\":" + Json(user.Name)
                + ",\"url\":" + Json("http://www.douban.com/people/" + user.Id + "/") + ",\"ck\":" + Json(token.Substring(0, 4))
                + ",\"play_record\":{\"played\":" + user.Played + ",\"liked\":" + user.Liked.Count + ",\"banned\":" + user.Banned.Count + "}}}");
            reply.Cookie = "session=" + token + "; path=/";
            return reply;
        }

        private static string Error(int number, string message)
        {
            return "{\"r\":1,\"err_no\":" + number + ",\"err_msg\":" + Json(message) + "}";
        }

        /// <summary>
        /// Records what the request reports about sid (b bans it, r and u set its like, the other
        /// types count it as played), then lists the radio's songs that follow sid.
        /// </summary>
        private string PlayList(Dictionary<string, string> query, Listener user)
        {
            string type = Value(query, "type"), sid = Value(query, "sid"), channel = Value(query, "channel");
            string context = Value(query, "context");
            bool privateRadio = channel == "-3" || (channel == "0" && context == "");
            if (user == null && (privateRadio || type == "r" || type == "u" || type == "b"))
                return "{\"r\":1,\"err\":\"请先登录\"}";
            if (sid != "")
            {
                if (type == "b") user.Banned.Add(sid);
                else if (type == "r") user.Liked.Add(sid);
                else if (type == "u") user.Liked.Remove(sid);
                else
                {
                    if (user != null) user.Played++;
                    if (context.StartsWith("channel:0|muggy:"))
                    {
                        string radio = context.Substring("channel:0|muggy:".Length);
                        genePlays[radio] = Plays(radio) + 1;
                    }
                }
            }
            List<XElement> songs = Songs().Where(s => Plays(s, Value(query, "cate"), channel, context, user)).ToList();
            if (user != null) songs.RemoveAll(s => user.Banned.Contains(Sid(s)));
            int after = songs.FindIndex(s => Sid(s) == sid) + 1;
            IEnumerable<XElement> list = songs.Skip(after).Concat(songs.Take(after)).Take(5);
            return "{\"r\":0,\"song\":[" + string.Join(",", list.Select(s => SongJson(s, user))) + "]}";
        }

        /// <summary>
        /// Whether the radio plays the song: a channel of cate 0 or 1 by its tag, channel 0 by its
        /// context (a musician, an album or a gene profile) or else the user's private radio, and
        /// channel -3 by the user's likes.
        /// </summary>
        private bool Plays(XElement song, string cate, string channel, string context, Listener user)
        {
            if (channel == "-3") return user.Liked.Contains(Sid(song));
            if (channel != "0") return ((string)song.Attribute("channels")).Split(' ').Contains(cate + ":" + channel);
            XElement album = song.Parent;
            if (context == "") return true;
            if (context.StartsWith("channel:0|musician_id:")) return context == "channel:0|musician_id:" + (string)album.Attribute("musician");
            if (context.StartsWith("channel:0|subject_id:")) return context == "channel:0|subject_id:" + (string)album.Attribute("id");
            XElement gene = catalogue.Elements("gene").FirstOrDefault(g => context == "channel:0|muggy:" + (string)g.Attribute("radio"));
            return gene != null && ((string)gene.Attribute("singers")).Split('|').Contains(Musician(album));
        }

        private string SongJson(XElement song, Listener user)
        {
            XElement album = song.Parent;
            return "{\"sid\":" + Json(Sid(song)) + ",\"ssid\":" + Json((string)song.Attribute("ssid"))
                + ",\"title\":" + Json((string)song.Attribute("title")) + ",\"artist\":" + Json(Musician(album))
                + ",\"albumtitle\":" + Json((string)album.Attribute("title")) + ",\"public_time\":" + Json((string)album.Attribute("year"))
                + ",\"picture\":" + Json("http://img.douban.fm/mpic/s" + (string)album.Attribute("id") + ".jpg")
                + ",\"url\":" + Json("http://douban.fm/song/" + Sid(song) + ".wav")
                + ",\"like\":" + Json(user != null && user.Liked.Contains(Sid(song)) ? "1" : "0") + "}";
        }

        /// <summary>
        /// A mono 8 kHz WAV of a quiet tone, so that a song ends by itself.
        /// </summary>
        private static byte[] Wave(int seconds)
        {
            int samples = 8000 * seconds;
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + samples); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(samples);
            for (int i = 0; i < samples; i++) w.Write((byte)(128 + 20 * Math.Sin(i * 2 * Math.PI * 440 / 8000)));
            return m.ToArray();
        }
        #endregion

        #region labs.douban.com
        /// <summary>
        /// Four gene profiles from offset s, most played or newest first, in the JSON form of GeneInfo.
        /// </summary>
        private string Genes(Dictionary<string, string> form, bool popular)
        {
            int start;
            int.TryParse(Value(form, "s"), out start);
            IEnumerable<XElement> genes = popular
                ? catalogue.Elements("gene").OrderByDescending(g => (int)g.Attribute("listeners") + Plays((string)g.Attribute("radio")))
                : catalogue.Elements("gene").OrderByDescending(g => (string)g.Attribute("created"));
            return "[" + string.Join(",", genes.Skip(start).Take(4).Select(g =>
                "{\"GeneID\":" + Json((string)g.Attribute("id"))
                + ",\"Photo\":" + Json(Uri.EscapeDataString("http://img.douban.fm/icon/u" + (string)g.Attribute("uid") + ".jpg"))
                + ",\"NickName\":" + Json((string)g.Attribute("nick")) + ",\"UserID\":" + Json((string)g.Attribute("uid"))
                + ",\"SingerName\":[" + string.Join(",", ((string)g.Attribute("singers")).Split('|').Select(Json)) + "]"
                + ",\"RadioID\":" + Json((string)g.Attribute("radio")) + "}")) + "]";
        }

        private int Plays(string radio)
        {
            int plays;
            genePlays.TryGetValue(radio, out plays);
            return plays;
        }
        #endregion

        #region music.douban.com and www.yinyuetai.com
        /// <summary>
        /// A results page: the first musician whose name holds the text, and the albums whose title or
        /// musician holds it, titles first. The FM link stands only where the playlist has songs.
        /// </summary>
        private string Search(string text)
        {
            StringBuilder page = new StringBuilder("<html><body>\n");
            if (text == "") return page.Append("</body></html>").ToString();
            XElement musician = catalogue.Elements("musician").FirstOrDefault(m => Holds((string)m.Attribute("name"), text));
            if (musician != null)
            {
                string id = (string)musician.Attribute("id");
                IEnumerable<XElement> albums = catalogue.Elements("album").Where(a => (string)a.Attribute("musician") == id);
                page.Append("<div class=\"result-item musician\">\n")
                    .Append("<a class=\"nbg\" href=\"http://music.douban.com/musician/" + id + "/\" title=\"" + Html((string)musician.Attribute("name")) + "\">")
                    .Append("<img class=\"answer_pic\" src=\"http://img.douban.fm/view/musician/" + id + ".jpg\" /></a>\n<ul>\n")
                    .Append("<li><span>流派</span>：" + Html((string)musician.Attribute("genre")) + "</li>\n")
                    .Append("<li><span>风格</span>：" + Html((string)musician.Attribute("style")) + "</li>\n")
                    .Append("<li><span>热门专辑</span>" + string.Join(" ", albums.Select(a => "<a href=\"http://music.douban.com/subject/" + (string)a.Attribute("id") + "/\">" + Html((string)a.Attribute("title")) + "</a>")) + "</li>\n");
                if (albums.Any(a => a.Elements("song").Any()))
                    page.Append("<li><a href=\"http://douban.fm/?context=channel:0|musician_id:" + id + "\" title=\"去FM收听\">去FM收听</a></li>\n");
                page.Append("</ul>\n</div>\n");
            }
            page.Append("<table>\n");
            foreach (XElement album in catalogue.Elements("album").Where(a => Holds((string)a.Attribute("title"), text) || Holds(Musician(a), text))
                .OrderBy(a => Holds((string)a.Attribute("title"), text) ? 0 : 1))
            {
                string id = (string)album.Attribute("id");
                page.Append("<tr class=\"item\">\n<td><a class=\"nbg\" href=\"http://music.douban.com/subject/" + id + "/\" title=\"" + Html((string)album.Attribute("title")) + "\">")
                    .Append("<img src=\"http://img.douban.fm/view/spic/s" + id + ".jpg\" /></a></td>\n")
                    .Append("<td><p class=\"pl\">" + Html(Musician(album)) + " / " + (string)album.Attribute("year") + "</p>\n");
                if (album.Elements("song").Any())
                    page.Append("<a href=\"http://douban.fm/?context=channel:0|subject_id:" + id + "\" title=\"去FM收听\">去FM收听</a>\n");
                page.Append("</td>\n</tr>\n");
            }
            return page.Append("</table>\n</body></html>").ToString();
        }

        /// <summary>
        /// The MV whose song and artist, joined by a space, are the keyword.
        /// </summary>
        private string SearchMV(string keyword)
        {
            XElement mv = catalogue.Elements("mv").FirstOrDefault(m => (string)m.Attribute("song") + " " + (string)m.Attribute("artist") == keyword);
            if (mv == null) return "<html><body><div class=\"noResult\">没有找到相关MV</div></body></html>";
            return "<html><body><div class=\"title mv_title\"><a href=\"/video/" + (string)mv.Attribute("id") + "\" title=\""
                + Html((string)mv.Attribute("song")) + "\">" + Html((string)mv.Attribute("song")) + "</a></div></body></html>";
        }

        private static bool Holds(string name, string text)
        {
            return name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }
        #endregion

        private IEnumerable<XElement> Songs()
        {
            return catalogue.Elements("album").Elements("song");
        }

        private static string Sid(XElement song)
        {
            return (string)song.Attribute("sid");
        }

        private string Musician(XElement album)
        {
            return (string)catalogue.Elements("musician").First(m => (string)m.Attribute("id") == (string)album.Attribute("musician")).Attribute("name");
        }

        private static string Value(Dictionary<string, string> values, string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : "";
        }

        /// <summary>
        /// Reads a query string or form-urlencoded body.
        /// </summary>
        private static Dictionary<string, string> Form(string text)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                values[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
            }
            return values;
        }

        private static string Json(string text)
        {
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in text)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ') sb.AppendFormat("\\u{0:x4}", (int)c);
                else sb.Append(c);
            }
            return sb.Append('"').ToString();
        }

        private static string Html(string text)
        {
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }
    }
}
